/// <summary>
/// Groups string constants in three structs that hold no instance data: two flag prefixes that end
/// in an underscore, two reward flag names, and twelve keys for currencies, items and servants.
/// ClubPoint's value is "GuildPoint", not its own name.
/// </summary>
public struct FlagValues
{
    public const string EventPackage = "eventPackage_";
    public const string packageShop = "packageShop_";
};

public struct FlagValue
{
    public const string GuildPointReward = "guildPointReward";
    public const string GuildBonusReward = "guildBonusCircleReward";
};

public struct DefineValue
{
    public const string Ticket = "Ticket";
    public const string Crystal = "Crystal";
    public const string Gold = "Gold";
    public const string GatchaMileage = "GatchaMileage";
    public const string Item = "Item";
    public const string Servant = "Servant";
    public const string ServantID = "ServantID";
    public const string DarkCrystal = "DarkCrystal";
    public const string DarkEther = "DarkEther";
    public const string AlterSidian = "AlterSidian";
    public const string AlterSidianClass = "AlterSidianClass";
    public const string ClubPoint = "GuildPoint";
}
