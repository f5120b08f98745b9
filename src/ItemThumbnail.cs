/*
 * Sets up one item slot: the button image, the frame and the optional badge overlays for an item
 * or for one of several fixed reward kinds. Every setter but setInappProductIcon first calls Init,
 * which hides the period and use marks and clears selection. The button then gets either a named
 * tk2d sprite or a texture that ResourceManager loads and hands back in a callback. SetData is the
 * fullest path: it stores the item id, picks a frame from the item type, then runs the three mark
 * helpers, which read that stored id. ShowEffect plays a separate highlight that rotates and fades
 * a background while a bling view spins at random.
 */
using UnityEngine;

public class ItemThumbnail : UIView
{
    public UIButton itemButton;
    public UIImageView itemFrameImage;
    public UIImageView rarityImageView;
    public GameObject periodMarkObject;
    public GameObject useMarkObject;
    public GameObject effectObject;
    public UIImageView effectBackgroundImageView;
    public UIView effectBlingView;
    
    /// <summary>
    /// Id from the last SetData call. SetPeriodMark, SetUseMark and SetRarity read it, so they must
    /// run after it is set. The other setters leave it as it was.
    /// </summary>
    private int _idItem = 0;
    public int idItem {get {return _idItem;}}
    
    public delegate void TouchButtonDelegateMethod(UIButton button);
    public TouchButtonDelegateMethod touchButtonDelegate = null;
    
    public void SetData(int itemID)
    {
        _idItem = itemID;
        Init();
        // The button carries the item id, so a handler that receives only the UIButton can tell
        // which item was touched.
        itemButton.marker = _idItem;
        itemButton.imageViewType = UIButton.ImageViewType.UIImageView;
        // The texture arrives in a callback, so the image can appear after SetData returns. The
        // frame and marks are set at once.
        ResourceManager.Inst.LoadTexture( DatatableManager.GetItemImageName(_idItem), delegate(Texture obj)
        {
            itemButton.SetTexture(UIButton.UIControlState.Normal, obj);
        } );
          
        int type = DatatableManager.GetItemType( _idItem );
        string frameImageName = string.Empty;
        // Materials get one fixed frame. Products and summon stones get a frame named after their
        // attribute, so an attribute of 3 gives "frame_3". Every other type gets the default
        // frame.
        switch( type )
        {
            case (int)ItemType.Material: 
                frameImageName = "frame_material";
            break;
            case (int)ItemType.Product:  
            case (int)ItemType.SummonStone:
                frameImageName = "frame_" + DatatableManager.GetItemAttribute(_idItem);
            break;
            default:
                frameImageName = "frame_normal";
            break;
        }
        
        itemFrameImage.SetTk2dImage( frameImageName );
        
        // Init has already hidden the marks, so each helper only decides whether to turn its own
        // mark on.
        SetPeriodMark();
        SetUseMark();
        SetRarity();
    }
    
    public void SetCrystal()
    {
        // The sprite-based setters below differ only in sprite name. They store no item id, so the
        // marks stay hidden as Init left them.
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.tk2dSprite;
        itemButton.SetSpriteName(UIButton.UIControlState.Normal, "crystal");
        itemFrameImage.SetTk2dImage( "frame_normal" );  
    }
    
    public void SetGold()
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.tk2dSprite;
        itemButton.SetSpriteName(UIButton.UIControlState.Normal, "gold");
        itemFrameImage.SetTk2dImage( "frame_normal" );     
    }
    public void SetTicket()
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.tk2dSprite;
        itemButton.SetSpriteName(UIButton.UIControlState.Normal, "ticket");
        itemFrameImage.SetTk2dImage( "frame_normal" );     
    }
    public void SetDarkEther()
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.tk2dSprite;
        itemButton.SetSpriteName(UIButton.UIControlState.Normal, "darkether");
        itemFrameImage.SetTk2dImage( "frame_normal" );     
    }
    
    public void SetPackImage(int packId)
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.UIImageView;
        // The image name comes from the PvP pack table row for packId. No frame is set, so the
        // frame from the previous call stays.
        ResourceManager.Inst.LoadTexture( Datatable.Inst.dtPvPPack[packId].FeedPackImage, delegate(Texture obj)
        {
            itemButton.SetTexture(UIButton.UIControlState.Normal, obj);
        } );     
    }
    
    public void SetDarkCrystal()
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.tk2dSprite;
        itemButton.SetSpriteName(UIButton.UIControlState.Normal, "pvp_dcrystal");
        itemFrameImage.SetTk2dImage( "frame_normal" ); 
    }
    
    public void SetEther()
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.tk2dSprite;
        itemButton.SetSpriteName(UIButton.UIControlState.Normal, "ether");
        itemFrameImage.SetTk2dImage( "frame_normal" );     
    }
    public void SetBlankAltarMark()
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.UIImageView;

        // Loads the same locked texture as SetQuestionMark; only the frame differs.
        ResourceManager.Inst.LoadTexture( GameSetting.Inst.LockedFeedThumbnail, delegate (Texture obj)
        {
            itemButton.SetTexture(UIButton.UIControlState.Normal, obj);
        } );

        itemFrameImage.SetTk2dImage( "frame_0" );    
    }
    public void SetQuestionMark()
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.UIImageView;
        
        ResourceManager.Inst.LoadTexture( GameSetting.Inst.LockedFeedThumbnail, delegate (Texture obj)
        {
            itemButton.SetTexture(UIButton.UIControlState.Normal, obj);
        } );
        
        itemFrameImage.SetTk2dImage( "frame_material" );    
    }
    
    //인앱 상품
    public void setInappProductIcon()
    {
        // This method does not call Init and sets no frame, so the marks, the selection and the
        // frame stay as earlier calls left them.
        itemButton.imageViewType = UIButton.ImageViewType.UIImageView;

        ResourceManager.Inst.LoadTexture( GameSetting.Inst.FeedInappProductThumbnail, delegate (Texture obj)
        {
            itemButton.SetTexture(UIButton.UIControlState.Normal, obj);
        } );
    }
    
    public void SetMileage(int idMileage)
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.UIImageView;
        ResourceManager.Inst.LoadTexture( DatatableManager.GetMileageImageName(idMileage), delegate(Texture texture) 
        {
            itemButton.SetTexture(UIButton.UIControlState.Normal, texture);
        });
        
        itemFrameImage.SetTk2dImage( "frame_normal" );     
    }
    
    public void SetClubPoint()
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.tk2dSprite;
        itemButton.SetSpriteName(UIButton.UIControlState.Normal, "guildpoint");
        itemFrameImage.SetTk2dImage( "frame_normal" ); 
    }
    
    public void SetStudentCouncilPoint()
    {
        Init();
        itemButton.imageViewType = UIButton.ImageViewType.tk2dSprite;
        // The icon is assigned to the Selected state, so isSelected is turned on to show it. Init
        // turns it off again on the next setter call.
        itemButton.isSelected = true;
        itemButton.SetSpriteName(UIButton.UIControlState.Selected, "studentccpoint");
        itemFrameImage.SetTk2dImage( "frame_normal" );
    }

    public void ShowEffect(System.Action endOfAnimation)
    {
        // Returns without effect, and without calling endOfAnimation, unless all three effect
        // views are assigned.
        if( effectObject == null ||  effectBackgroundImageView == null || effectBlingView == null )
            return;

        // Stopping running animations and the repeating rotation first lets ShowEffect be called
        // again mid-effect without two sequences overlapping.
        effectBackgroundImageView.StopAllAnimation(false);
        effectBlingView.StopAllAnimation(false);

        CancelInvoke("RotateEffectBlingView");

        effectObject.SetActive(true);
        // The background turns -180 degrees over 0.5 s. It then turns another -180 degrees while
        // fading to zero over 0.5 s, so it finishes about 1.0 s after the start.
        effectBackgroundImageView.ChangeRotateAnimation(0.5f, -180, UIView.AnimationCurveOption.Linear, delegate()
        {
            effectBackgroundImageView.ChangeRotateAnimation(0.5f, -180, UIView.AnimationCurveOption.Linear, null);
            effectBackgroundImageView.ChangeAlphaAnimation(0.5f, 0.0f, UIView.AnimationCurveOption.EaseOut, delegate()
            {
                effectObject.SetActive(false);
                // Resets rotation and alpha so the next ShowEffect starts upright and opaque.
                effectBackgroundImageView.transform.localEulerAngles = new Vector3(0, 0, 0);
                effectBackgroundImageView.alpha = 1;
                
                // The bling view was hidden at 0.9 s. Turning it back on readies it for the next
                // call, while effectObject stays hidden.
                effectBlingView.gameObject.SetActive(true);
                                
                if(endOfAnimation != null)
                {
                    endOfAnimation();
                }
            });
        });
        
        // At 0.9 s, just before the background finishes, the bling view is hidden and its random
        // rotation stops.
        effectBlingView.PerformEvent(delegate()
        {
            effectBlingView.gameObject.SetActive(false);
            CancelInvoke("RotateEffectBlingView");
        }, 0.9f);
        
        // The first rotation comes at 0.2 s and then one every 0.2 s, so about four happen (0.2,
        // 0.4, 0.6, 0.8 s) before the 0.9 s cancel.
        InvokeRepeating("RotateEffectBlingView", 0.2f, 0.2f);
    }
    
	// private method --------------------------------------------------------------------
    private void Init()
    {
        // Both marks are optional in the prefab, hence the null checks.
        if(periodMarkObject != null)
            periodMarkObject.SetActive(false);
        
        if(useMarkObject != null)
            useMarkObject.SetActive(false);

        itemButton.isSelected = false;
    }
    
    private void SetPeriodMark()
    {
        if( periodMarkObject == null )
        {
            return;
        }
        
        periodMarkObject.SetActive( DatatableManager.GetIsPeriodItem(_idItem) );
    }
    
    private void SetUseMark()
    {
        // The use mark is shown only for a Trophy item whose id matches the user's idTrophyItem.
        // Every other case hides it.
        if(useMarkObject == null) return;    
        
        int type = DatatableManager.GetItemType( _idItem );
        switch(type)
        {
            case (int)ItemType.Trophy:
            useMarkObject.SetActive(_idItem == LSHandler.Inst.user.idTrophyItem);
            break;
            
            default:
            useMarkObject.SetActive(false);
            break;
        }        
    }
            
    private void SetRarity()
    {
        if( rarityImageView == null)
            return;

        int type = DatatableManager.GetItemType( _idItem );

        switch(type)
        {
            case (int)ItemType.SummonStone:
            // A rarity of 3 shows the view with image "star3". A rarity of 0 or less hides the
            // view, though the image name is still set.
            int rarity = DatatableManager.GetItemAltarRarity(_idItem);
            
            rarityImageView.gameObject.SetActive(rarity > 0);
            rarityImageView.SetTk2dImage(
                LSUIHandler.Inst.StringBuilderAppendFormat("star{0}",rarity) );
            break;
            
            default:
            rarityImageView.gameObject.SetActive(false);
            break;
        }
    }
    
    private void RotateEffectBlingView()
    {
        // Integer Random.Range excludes its upper bound, so each tick adds between -180 and 179
        // degrees to the current z rotation.
        effectBlingView.transform.Rotate(0, 0, Random.Range(-180 , 180));
    }
    
	// event  --------------------------------------------------------------------    
    private void TouchItemThumbnailButton(UIButton button)
    {
        // The touch is forwarded only when a delegate has been assigned.
        if(this.touchButtonDelegate != null)
        {
            this.touchButtonDelegate(button);
        }
    }
}
