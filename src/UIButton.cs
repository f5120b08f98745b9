/*
 * A button control built from up to three child views found by marker value: a sliced image, a
 * translucent cover shown while highlighted, and an optional title label. Per-state appearance
 * (sprite collection and name or texture, title, and font, shadow, border and image colors) lives
 * in serialized lists indexed by the integer value of UIControlState. Make methods find a child by
 * its marker or create it, Redraw methods push stored settings into it, and ApplyState picks the
 * current state's values, falling back to Normal where a value is missing or white. Property
 * setters forward label and fixed-region settings to children that already exist, and size or
 * anchor changes resize them.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIControl
{
    /// <summary>
    /// Chooses whether ApplyState and RedrawImageView read the sprite collection and sprite name
    /// lists or the texture list.
    /// </summary>
    public enum ImageViewType
    {
        tk2dSprite = 0,
        UIImageView
    }


    /// <summary>
    /// Assigned to the label's fontData in RedrawLabel.
    /// </summary>
    public UIFont font;

    /// <summary>
    /// MakeLabel creates a label only when this is true, and CustomInit, RedrawObjectForKitMaker
    /// and Redraw call RedrawLabel only when it is true.
    /// </summary>
    public bool isUsingLabel = false;
    /// <summary>
    /// ApplyState shows the cover view in the Highlighted state only when this is true.
    /// </summary>
    public bool isAdjustsImageWhenHightlight = true;

    /// <summary>
    /// Each per-state list is indexed by (int)UIControlState and padded with defaults by
    /// CheckAttributeList before any read or write.
    /// </summary>
    [HideInInspector]
    [SerializeField] private List<tk2dSpriteCollectionData> spriteCollectionDataList = new List<tk2dSpriteCollectionData>();
    [HideInInspector]
    [SerializeField] private List<string> spriteNameList = new List<string>();
    [HideInInspector]
    [SerializeField] private List<Texture> textureList = new List<Texture>();

    [HideInInspector] [SerializeField] private List<string> titleList = new List<string>();
    [HideInInspector] [SerializeField] private List<Color> fontColorList = new List<Color>();
    [HideInInspector] [SerializeField] private List<Color> shadowColorList = new List<Color>();
    [HideInInspector] [SerializeField] private List<Color> borderColorList = new List<Color>();
    [HideInInspector] [SerializeField] private List<Color> imageColorList = new List<Color>();

    /// <summary>
    /// Label insets from the button edges; for example, a width of 100 with left 10 and right 15
    /// gives a label 75 wide placed at local x 10.
    /// </summary>
    [SerializeField] private float _labelMarginTop;
    [SerializeField] private float _labelMarginBottom;
    [SerializeField] private float _labelMarginLeft;
    [SerializeField] private float _labelMarginRight;
    [SerializeField] private bool _isShadow;
    [SerializeField] private bool _isBorder;
    [SerializeField] private UITextAlignment _alignment;
    [SerializeField] private UIBaseLineAlignment _baseLineAlignment;

    /// <summary>
    /// Fixed regions handed to both the image and cover sliced views.
    /// </summary>
    [SerializeField] private float _fixedRegionTop;
    [SerializeField] private float _fixedRegionBottom;
    [SerializeField] private float _fixedRegionLeft;
    [SerializeField] private float _fixedRegionRight;
    /// <summary>
    /// Serialized and only read here, through the getter below.
    /// </summary>
    [SerializeField] private UIControlState _chooseCurrentStateForEdit;

    public ImageViewType imageViewType = ImageViewType.UIImageView;

    /// <summary>
    /// Cached child references, refreshed by each Make method from a marker search.
    /// </summary>
    protected UISlicedImageView _imageView;
    protected UISlicedImageView _coverView;
    protected UILabel _label;
    /// <summary>
    /// Distinct local z offsets keep the three children at separate depths, with the cover at the
    /// most negative z, then the title, then the image.
    /// </summary>
    float coverZOffset = -0.03f;
    float titleZOffset = -0.02f;
    float imageZOffset = -0.01f;

    /// <summary>
    /// Marker values identify each child in GetComponentInChildrenWithMarker, so the three must
    /// differ for each lookup to find its own child.
    /// </summary>
    [SerializeField] private int _coverViewMarker = 1111;
    [SerializeField] private int _imageViewMarker = 2222;
    [SerializeField] private int _labelMarker = 3333;

    /// <summary>
    /// When true, ChangeViewSize and RedrawLabel leave the label's position alone but still set its
    /// width and height.
    /// </summary>
    [SerializeField] private bool m_UseCustomLabelPostion = false;

    /// <summary>
    /// Reads the current state's image color as the start value and tweens it to goalColor as an
    /// RGBA Vector4; each step goes through ApplyImageColorAnimation. The start value is taken
    /// once, at call time.
    /// </summary>
    public UIViewAnimationInfo[] ChangeImageColorAnimation(float duration, Color goalColor, UIView.AnimationCurveOption animationCurveOption = UIView.AnimationCurveOption.Linear, UIViewAnimationInfo.AnimationCompleteDelegateMethod animationCompleteDelegate = null, UIViewAnimationInfo.ApplyAnimationDelegateMethod customApplyAnimationDelegate = null, int animationRepeatTime = 1)
    {
        Color orgColor = GetImageColor(_state);
        Vector4 orgValue = new Vector4(orgColor.r, orgColor.g, orgColor.b, orgColor.a);
        Vector4 goalColorValue = new Vector4(goalColor.r, goalColor.g, goalColor.b, goalColor.a);
        return AddAnimationInfo(new UIViewAnimationInfo[]{
				new UIViewAnimationInfo_Vector4(duration, orgValue, goalColorValue, ApplyImageColorAnimation, animationCurveOption, animationCompleteDelegate, customApplyAnimationDelegate, animationRepeatTime)});
    }

    /// <summary>
    /// Reads _state on every step and writes through SetImageColor, so the tweened color is stored
    /// in that state's list slot as well as shown; if the state changes mid-animation, later steps
    /// land in the new state's slot.
    /// </summary>
    void ApplyImageColorAnimation(UIViewAnimationInfo animationInfo)
    {
        UIViewAnimationInfo_Vector4 animInfo = animationInfo as UIViewAnimationInfo_Vector4;
        Vector4 value = animInfo.currentValue;
        SetImageColor(_state, new Color(value.x, value.y, value.z, value.w));
    }


    // Accessor
    #region LabelMargin
    public float labelMarginTop
    {
        get { return _labelMarginTop; }
        set
        {
            // ChangeViewSize runs only on a real change and re-lays out the label with the new
            // margins.
            if (_labelMarginTop != value)
            {
                _labelMarginTop = value;
                ChangeViewSize();
            }
        }
    }
    public float labelMarginBottom
    {
        get { return _labelMarginBottom; }
        set
        {
            if (_labelMarginBottom != value)
            {
                _labelMarginBottom = value;
                ChangeViewSize();
            }
        }
    }
    public float labelMarginLeft
    {
        get { return _labelMarginLeft; }
        set
        {
            if (_labelMarginLeft != value)
            {
                _labelMarginLeft = value;
                ChangeViewSize();
            }
        }
    }
    public float labelMarginRight
    {
        get { return _labelMarginRight; }
        set
        {
            if (_labelMarginRight != value)
            {
                _labelMarginRight = value;
                ChangeViewSize();
            }
        }
    }
    #endregion LabelMargin

    /// <summary>
    /// The stored value reaches an existing label at once; a label made later gets it from
    /// RedrawLabel.
    /// </summary>
    public bool isShadow
    {
        get { return _isShadow; }
        set
        {
            _isShadow = value;
            if (_label)
                _label.isShadow = _isShadow;
        }
    }
    public bool isBorder
    {
        get { return _isBorder; }
        set
        {
            _isBorder = value;
            if (_label)
                _label.isBorder = _isBorder;
        }
    }
    public UITextAlignment alignment
    {
        get { return _alignment; }
        set
        {
            _alignment = value;
            if (_label)
                _label.alignment = _alignment;
        }
    }
    public UIBaseLineAlignment baseLineAlignment
    {
        get { return _baseLineAlignment; }
        set
        {
            _baseLineAlignment = value;
            if (_label)
                _label.baseLineAlignment = _baseLineAlignment;
        }
    }


    #region Fixed Region
    public float fixedRegionTop
    {
        get { return _fixedRegionTop; }
        set
        {
            // Unchanged values are ignored; a view created later receives the stored value from
            // RedrawImageView or RedrawCoverView.
            if (_fixedRegionTop != value)
            {
                _fixedRegionTop = value;
                if (_imageView)
                    _imageView.fixedRegionTop = _fixedRegionTop;
                if (_coverView)
                    _coverView.fixedRegionTop = _fixedRegionTop;
            }
        }
    }
    public float fixedRegionBottom
    {
        get { return _fixedRegionBottom; }
        set
        {
            if (_fixedRegionBottom != value)
            {
                _fixedRegionBottom = value;
                if (_imageView)
                {
                    _imageView.fixedRegionBottom = _fixedRegionBottom;
                    if (_coverView)
                        _coverView.fixedRegionBottom = _fixedRegionBottom;
                }
            }
        }
    }
    public float fixedRegionLeft
    {
        get { return _fixedRegionLeft; }
        set
        {
            if (_fixedRegionLeft != value)
            {
                _fixedRegionLeft = value;
                if (_imageView)
                {
                    _imageView.fixedRegionLeft = _fixedRegionLeft;
                    if (_coverView)
                        _coverView.fixedRegionLeft = _fixedRegionLeft;
                }
            }
        }
    }
    public float fixedRegionRight
    {
        get { return _fixedRegionRight; }
        set
        {
            if (_fixedRegionRight != value)
            {
                _fixedRegionRight = value;
                if (_imageView)
                {
                    _imageView.fixedRegionRight = _fixedRegionRight;
                    if (_coverView)
                        _coverView.fixedRegionRight = _fixedRegionRight;
                }
            }
        }
    }
    public UIControlState chooseCurrentStateForEdit
    {
        get { return _chooseCurrentStateForEdit; }
    }
    #endregion Fixed Region

    /// <summary>
    /// Each read calls MakeImageView, which repeats the marker search and creates the child when it
    /// is absent.
    /// </summary>
    public UISlicedImageView imageView
    {
        get
        {
            MakeImageView();
            return _imageView;
        }
    }
    public UISlicedImageView coverView
    {
        get
        {
            MakeCoverView();
            return _coverView;
        }
    }
    /// <summary>
    /// Unlike the two image getters, this can return null, because MakeLabel creates a label only
    /// when isUsingLabel is true.
    /// </summary>
    public UILabel label
    {
        get
        {
            MakeLabel();
            return _label;
        }
    }

    /// <summary>
    /// All children are created or found before any redraw, because RedrawImageView's
    /// SetImageSprite also writes to the cover view.
    /// </summary>
    void CustomInit()
    {
        MakeImageView();
        MakeCoverView();
        MakeLabel();
        RedrawImageView();
        RedrawCoverView();
        if (isUsingLabel)
            RedrawLabel();
    }

    /// <summary>
    /// Runs the base Awake first, then builds and redraws the children.
    /// </summary>
    protected void Awake()
    {
        base.Awake();
        CustomInit();
    }

    /// <summary>
    /// Makes the button's own background fully transparent (alpha 0), then rebuilds the image, the
    /// cover and, if enabled, the label.
    /// </summary>
    public override void RedrawObjectForKitMaker()
    {
        base.RedrawObjectForKitMaker();
        backgroundColor = new Color(0, 0, 0, 0);

        MakeImageView();
        RedrawImageView();
        MakeCoverView();
        RedrawCoverView();

        if (isUsingLabel)
        {
            MakeLabel();
            RedrawLabel();
        }
    }

    [ContextMenu("RedrawObject %w")]
    public override void Redraw()
    {
        // Refreshes every cached reference by marker first, so an existing label is found and
        // redrawn below even when isUsingLabel is false.
        _coverView = GetComponentInChildrenWithMarker(_coverViewMarker, true, typeof(UISlicedImageView)) as UISlicedImageView;
        _imageView = GetComponentInChildrenWithMarker(_imageViewMarker, true, typeof(UISlicedImageView)) as UISlicedImageView;
        _label = GetComponentInChildrenWithMarker(_labelMarker, true, typeof(UILabel)) as UILabel;
        MakeImageView();
        RedrawImageView();
        if (_imageView)
            _imageView.Redraw();
        MakeCoverView();
        RedrawCoverView();
        if (_coverView)
            _coverView.Redraw();
        if (isUsingLabel)
        {
            MakeLabel();
            RedrawLabel();
        }
        if (_label)
            _label.Redraw();
        base.Redraw();
    }

    /// <summary>
    /// Reading imageView and coverView through their getters creates them if missing. For example,
    /// 120 by 40 with all margins 5 gives a label 110 by 30 at (5, 5); Mathf.Max clamps to 0 when
    /// the margins exceed the size.
    /// </summary>
    protected override void ChangeViewSize()
    {
        base.ChangeViewSize();
        imageView.width = _width;
        imageView.height = _height;
        coverView.width = _width;
        coverView.height = _height;
        if (label)
        {
 			if(!m_UseCustomLabelPostion)
	            _label.transform.localPosition = new Vector3(_labelMarginLeft, _labelMarginBottom, _label.transform.localPosition.z);
            _label.width = Mathf.Max(0, _width - (_labelMarginLeft + _labelMarginRight));
            _label.height = Mathf.Max(0, _height - (_labelMarginTop + _labelMarginBottom));
        }
    }

    /// <summary>
    /// The image and cover are reached through their getters, which may create them, while the
    /// label is reached through its field and is never created here.
    /// </summary>
    protected override void ChangeAnchorPoint()
    {
        base.ChangeAnchorPoint();
        imageView.anchorPoint = _anchorPoint;
        coverView.anchorPoint = _anchorPoint;
        if (_label)
                _label.anchorPoint = _anchorPoint;
    }

    /// <summary>
    /// Pushes the current state's values into the children. A title is applied only when non-empty,
    /// so an empty title keeps the previous text.
    /// </summary>
    protected override void ApplyState()
    {
        base.ApplyState();
        if (_label)
        {
            if (GetTitle(_state) != null && GetTitle(_state) != string.Empty)
                _label.text = GetTitle(_state);
            // White counts as unset: a white color for the current state falls back to Normal's
            // color. For example, Highlighted white and Normal red gives a red font, so white
            // cannot override a non-white Normal color.
            if (GetFontColor(_state) != UnityEngine.Color.white)
                _label.fontColor = GetFontColor(_state);
            else
                _label.fontColor = GetFontColor(UIControlState.Normal);
            if (GetShadowColor(_state) != UnityEngine.Color.white)
                _label.shadowColor = GetShadowColor(_state);
            else
                _label.shadowColor = GetShadowColor(UIControlState.Normal);
            if (GetBorderColor(_state) != UnityEngine.Color.white)
                _label.borderColor = GetBorderColor(_state);
            else
                _label.borderColor = GetBorderColor(UIControlState.Normal);
        }

        switch (imageViewType)
        {
            case ImageViewType.tk2dSprite:
                // The sprite is applied only when both the collection and the name for this state
                // are non-null.
                tk2dSpriteCollectionData collection = GetCollectionData(_state);
                string spriteName = GetSpriteName(_state);
                if (collection != null && spriteName != null)
                    this.SetImageSprite(collection, spriteName);
                break;
            case ImageViewType.UIImageView:
                // A null texture for this state falls back to Normal's texture; if both are null,
                // the null is still assigned and the image is cleared.
                Texture tex = GetTexture(_state);
                if (tex == null && GetTexture(UIControlState.Normal) != null)
                    tex = GetTexture(UIControlState.Normal);
                this.SetImageSprite(tex);
                break;
        }

        // The cover is hidden on every state change and shown again only for Highlighted with the
        // flag set, using the image view's material.
        coverView.gameObject.SetActive(false);
        if (_state == UIControlState.Highlighted && this.isAdjustsImageWhenHightlight)
        {
            coverView.gameObject.SetActive(true);
            coverView.easyMaterial = imageView.easyMaterial;
        }
    }

    /// <summary>
    /// Sets the sprite, tints the image with the current state's image color, and mirrors the
    /// sprite onto the cover so both use the same image.
    /// </summary>
    void SetImageSprite(tk2dSpriteCollectionData data, string spriteName)
    {
        imageView.SetTk2dImage(spriteName, data);
        imageView.backgroundColor = GetImageColor(_state);
        if (coverView)
            coverView.SetTk2dImage(spriteName, data);
    }

    /// <summary>
    /// Texture counterpart of the overload above: sets the image, applies the current state's tint
    /// and copies the texture to the cover.
    /// </summary>
    void SetImageSprite(Texture texture)
    {
        imageView.image = texture;
        imageView.backgroundColor = GetImageColor(_state);
        if (coverView)
            coverView.image = texture;
    }

    /// <summary>
    /// When no child carries the cover marker, this creates one under _transformRef, inactive and
    /// non-interactive, with a 40%-alpha black background, sized and anchored like the button.
    /// </summary>
    void MakeCoverView()
    {
        _coverView = GetComponentInChildrenWithMarker(_coverViewMarker, true, typeof(UISlicedImageView)) as UISlicedImageView;
        if (_coverView == null)
        {
            _coverView = UIKitMaker.MakeSlicedImageView("Cover", _transformRef);
            _coverView.isUIKitMainObject = false;
            _coverView.transform.localPosition = new Vector3(0, 0, coverZOffset);
            _coverView.backgroundColor = new Color(0, 0, 0, 0.4f);
            _coverView.isUserInteractive = false;
            _coverView.gameObject.SetActive(false);
            _coverView.marker = _coverViewMarker;
            _coverView.width = _width;
            _coverView.height = _height;
            _coverView.anchorPoint = _anchorPoint;
        }
    }

    /// <summary>
    /// Creates a sliced image child only when the marker search finds none; its size and content
    /// are set later by RedrawImageView.
    /// </summary>
    void MakeImageView()
    {
        _imageView = GetComponentInChildrenWithMarker(_imageViewMarker, true, typeof(UISlicedImageView)) as UISlicedImageView;
        if (_imageView == null)
        {
            _imageView = UIKitMaker.MakeSlicedImageView("SlicedImageView", _transformRef);
            _imageView.isUIKitMainObject = false;
            _imageView.transform.localPosition = new Vector3(0, 0, imageZOffset);
            _imageView.marker = _imageViewMarker;
        }
    }

    void MakeLabel()
    {
        // _label is overwritten by the search result even when isUsingLabel is false, so it may
        // hold an existing label or null.
        _label = GetComponentInChildrenWithMarker(_labelMarker, true, typeof(UILabel)) as UILabel;
        if (isUsingLabel == true && _label == null)
        {
            _label = UIKitMaker.MakeLabel("TitleLabel", _transformRef);
            _label.isUIKitMainObject = false;
            _label.backgroundColor = new Color(0, 0, 0, 0);
            _label.transform.localPosition = new Vector3(0, 0, titleZOffset);
            _label.marker = _labelMarker;
        }
    }

    /// <summary>
    /// Loads the Normal state's image and fits the view to the button; ApplyState later swaps in
    /// the image for other states.
    /// </summary>
    void RedrawImageView()
    {
        if (_imageView)
        {
            switch (imageViewType)
            {
                case ImageViewType.tk2dSprite:
                    this.SetImageSprite(GetCollectionData(UIControlState.Normal), GetSpriteName(UIControlState.Normal));
                    break;
                case ImageViewType.UIImageView:
                    this.SetImageSprite(GetTexture(UIControlState.Normal));
                    break;
            }
            _imageView.isUserInteractive = false;
            _imageView.isUsingOriginalImageSize = false;
            _imageView.width = _width;
            _imageView.height = _height;
            _imageView.anchorPoint = _anchorPoint;
            _imageView.fixedRegionTop = _fixedRegionTop;
            _imageView.fixedRegionBottom = _fixedRegionBottom;
            _imageView.fixedRegionLeft = _fixedRegionLeft;
            _imageView.fixedRegionRight = _fixedRegionRight;
        }
    }

    /// <summary>
    /// Lays out the label inside the margins like ChangeViewSize, then applies the font, the Normal
    /// title and colors, and the shadow, border and alignment settings.
    /// </summary>
    void RedrawLabel()
    {
        if (_label)
        {
            if (!m_UseCustomLabelPostion)
                _label.transform.localPosition = new Vector3(_labelMarginLeft, _labelMarginBottom, _label.transform.localPosition.z);
            _label.width = Mathf.Max(0, _width - (_labelMarginLeft + _labelMarginRight));
            _label.height = Mathf.Max(0, _height - (_labelMarginTop + _labelMarginBottom));
            _label.anchorPoint = _anchorPoint;
            _label.fontData = font;
            _label.text = GetTitle(UIControlState.Normal);
            _label.fontColor = GetFontColor(UIControlState.Normal);
            _label.isShadow = _isShadow;
            _label.shadowColor = GetShadowColor(UIControlState.Normal);
            _label.isBorder = _isBorder;
            _label.borderColor = GetBorderColor(UIControlState.Normal);
            _label.alignment = _alignment;
            _label.baseLineAlignment = _baseLineAlignment;
            _label.isUserInteractive = false;
        }
    }

    /// <summary>
    /// Sets only geometry; the cover's image comes from SetImageSprite and its visibility from
    /// ApplyState.
    /// </summary>
    void RedrawCoverView()
    {
        if (_coverView)
        {
            _coverView.isUserInteractive = false;
            _coverView.isUsingOriginalImageSize = false;
            _coverView.width = _width;
            _coverView.height = _height;
            _coverView.anchorPoint = _anchorPoint;
            _coverView.fixedRegionTop = _fixedRegionTop;
            _coverView.fixedRegionBottom = _fixedRegionBottom;
            _coverView.fixedRegionLeft = _fixedRegionLeft;
            _coverView.fixedRegionRight = _fixedRegionRight;
        }
    }

    #region UIControlState 2 Attriubte
    /// <summary>
    /// Each getter pads its list to _stateAttributeMaxCount and then indexes it by (int)key, so a
    /// key's integer value must be below the list count.
    /// </summary>
    public tk2dSpriteCollectionData GetCollectionData(UIControlState key)
    {
        CheckAttributeList(spriteCollectionDataList, null);
        return spriteCollectionDataList[(int)key];
    }
    public string GetSpriteName(UIControlState key)
    {
        CheckAttributeList(spriteNameList, string.Empty);
        return spriteNameList[(int)key];
    }
    public Texture GetTexture(UIControlState key)
    {
        CheckAttributeList(textureList, null);
        return textureList[(int)key];
    }
    public string GetTitle(UIControlState key)
    {
        CheckAttributeList(titleList, string.Empty);
        return titleList[(int)key];
    }
    public Color GetFontColor(UIControlState key)
    {
        CheckAttributeList(fontColorList, Color.white);
        return (fontColorList[(int)key]);
    }
    public Color GetShadowColor(UIControlState key)
    {
        CheckAttributeList(shadowColorList, Color.white);
        return (shadowColorList[(int)key]);
    }
    public Color GetBorderColor(UIControlState key)
    {
        CheckAttributeList(borderColorList, Color.white);
        return (borderColorList[(int)key]);
    }
    public Color GetImageColor(UIControlState key)
    {
        CheckAttributeList(imageColorList, Color.white);
        return (imageColorList[(int)key]);
    }
    #endregion Control State Accessor

    #region Setter
    /// <summary>
    /// Stores the value only; unlike the setters below, it does not touch the live image view.
    /// </summary>
    public void SetCollectionData(UIControlState key, tk2dSpriteCollectionData collectionData)
    {
        CheckAttributeList(spriteCollectionDataList, null);
        spriteCollectionDataList[(int)key] = collectionData;
    }
    /// <summary>
    /// Stores the name and, when key is the current state, shows it at once together with that
    /// state's stored collection.
    /// </summary>
    public void SetSpriteName(UIControlState key, string spriteName)
    {
        CheckAttributeList(spriteNameList, string.Empty);
        spriteNameList[(int)key] = spriteName;
        if (_state == key && _imageView)
            _imageView.SetTk2dImage(spriteName, GetCollectionData(key));
    }

    /// <summary>
    /// Changing Normal reruns ApplyState, because other states fall back to the Normal texture when
    /// their own is null.
    /// </summary>
    public void SetTexture(UIControlState key, Texture texture)
    {
        CheckAttributeList(textureList, null);
        textureList[(int)key] = texture;
        if (_state == key && _imageView)
            _imageView.image = texture;
        if (key == UIControlState.Normal)
            ApplyState();
    }
    /// <summary>
    /// Title, font, shadow and border setters store the value and update an existing label only
    /// when key is the current state.
    /// </summary>
    public void SetTitle(UIControlState key, string title)
    {
        CheckAttributeList(titleList, string.Empty);
        titleList[(int)key] = title;
        if (_state == key && _label)
            _label.text = title;
    }
    public void SetFontColor(UIControlState key, Color color)
    {
        CheckAttributeList(fontColorList, Color.white);
        fontColorList[(int)key] = color;
        if (_state == key && _label)
            _label.fontColor = color;
    }
    public void SetShadowColor(UIControlState key, Color color)
    {
        CheckAttributeList(shadowColorList, Color.white);
        shadowColorList[(int)key] = color;
        if (_state == key && _label)
            _label.shadowColor = color;
    }
    public void SetBorderColor(UIControlState key, Color color)
    {
        CheckAttributeList(borderColorList, Color.white);
        borderColorList[(int)key] = color;
        if (_state == key && _label)
            _label.borderColor = color;
    }
    /// <summary>
    /// Also reached on every step of ChangeImageColorAnimation through ApplyImageColorAnimation.
    /// </summary>
    public void SetImageColor(UIControlState key, Color color)
    {
        CheckAttributeList(imageColorList, Color.white);
        imageColorList[(int)key] = color;
        if (_state == key && _imageView)
            _imageView.backgroundColor = color;
    }
    #endregion Setter

    #region Private Function
    // sync _stateAttribute count on editor time
    void CheckAttributeList(System.Collections.IList list, object defaultValue)
    {
        // Only grows the list, never shrinks it; for example, with a maximum count of 4 and 1
        // entry, three default values are appended.
        if (_stateAttributeMaxCount > list.Count)
        {
            int difCount = _stateAttributeMaxCount - list.Count;
            for (int i = 0; i < difCount; i++)
                list.Add(defaultValue);
        }
    }
    #endregion Private Function
}
