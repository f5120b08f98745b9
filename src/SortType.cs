/// <summary>
/// Ordering options for album, atelier item and recipe, club member, owned item and servant lists;
/// each enum starts at zero, so its first member is the default value.
/// </summary>
public enum AlbumSortType
{
    SORT_ALBUM_NUM = 0,
    SORT_SERVANT_ATTRIBUTE,
    SORT_RARE_DESC,
    SORT_RARE_ASC
}

public enum AtelierItemSortType
{
    SORT_ITEM_NUM = 0,
    SORT_SOMMON_MATERIAL,
    SORT_SKILL_MATERIAL,
    SORT_ITEM_ONE_TIME
}

public enum AtelierRecipeSortType
{
    SORT_RECIPE_SORTNUM = 0,
    SORT_RECIPE_ATTRIBUTE,
    SORT_RECIPE_RARE_DESC,
    SORT_RECIPE_RARE_ASC
}

public enum ClubMemberSortType
{
    SORT_DEFAULT = 0,
    SORT_NICKNAME,
    SORT_LV,
    SORT_LASTLOGIN,
    SORT_CONTRIBUTIVENESS
}

public enum MyItemSortType
{
    SORT_ITEM_NUM = 0,
    SORT_RECIPE_NUM,
    SORT_SOMMON_MATERIAL,
    SORT_SKILL_MATERIAL,
    SORT_ITEM_ONE_TIME,
}

/// <summary>
/// Descending and ascending members come in pairs for each stat, with descending first.
/// </summary>
public enum ServantSortType
{
    SORT_DATE_DESC = 0,
    SORT_SERVATE_ATTRIBUTE,
    SORT_HP_DESC,
    SORT_HP_ASC,
    SORT_AK_DESC,
    SORT_AK_ASC,
    SORT_RARE_DESC,
    SORT_RARE_ASC,
    SORT_LV_DESC,
    SORT_LV_ASC
}
