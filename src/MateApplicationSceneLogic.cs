/*
 * Runs the mate application scene as a carousel. Five image views show consecutive entries of the
 * in-service mate list; the middle view is drawn bright and the rest dimmed. The middle mate's
 * name, introduction and apply button are shown below. Two middle indices move in step, one into
 * the image views and one into the mate list, and both wrap at their ends. Each move slides four
 * views one slot toward a neighbour's position and sends the view leaving at one edge to the far
 * edge. It then loads the newly revealed mate's texture into that view and refreshes the labels
 * and button. _isAnimation blocks new moves until finishAni clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MateApplicationSceneLogic : LSSceneLogic {
	#region serializeField
	[SerializeField] private List<UIImageView> _mateImageList;	//UI Swipe Touch list
	[SerializeField] private GameObject FirstImageViewPositionObject;
	[SerializeField] private GameObject LastImageViewPositionObject;
	[SerializeField] private UILabel mateNameLabel;				// 해당 메이트 이름 레이블
	[SerializeField] private UILabel mateDialogueLabel;			// 해당 메이트 소개 말 레이블
	[SerializeField] private MateApplicationButton mateApplicationButton;
    [SerializeField] private MateApplicationPopup mateApplicationPopup;
	#endregion
	/// <summary>
	/// Mates whose onService is nonzero, in table enumeration order.
	/// </summary>
	private List<_Datatable.Mate> _mateList = new List<_Datatable.Mate>();		// 보여지는 메이트 리스트 레이블
	/// <summary>
	/// Both middle indices start at 2, the centre of five views, and LoadMateImage puts mate 0 to 4
	/// into views 0 to 4 on that basis.
	/// </summary>
	private int _mateImageListMiddleIndex = 2;
	private int _mateListMiddleIndex = 2;

	/// <summary>
	/// Servants whose iExpire is later than the current server time, rebuilt by
	/// MakeMateContractList.
	/// </summary>
	private List<LSHandler.MateServant> _mateContract = new List<LSHandler.MateServant>();	// 계약 중인 메이트 리스트

	private bool _isAnimation =	false;	// 애니메이션 중인지 여부 변수(버튼 제한)

	#region commonAnim
	protected override void SceneInit()
	{
		base.SceneInit();

		CustomInit();
       
        SceneManager.Inst.SetDefaultBackbuttonDelegate();
    }
    /// <summary>
    /// The order matters: the mate list must be filled before images, name, button and introduction
    /// read from it.
    /// </summary>
    private void CustomInit()
	{
		LoadMateDtData();

		LoadMateImage();

		MakeMateContractList();

		SetMateNameAndContractStae();

		SetMateIntroduce();
	}
	private void SetMateIntroduce()
	{
		// Reads the list at the middle index directly, so it needs a non-empty mate list.
		mateDialogueLabel.text = _mateList[_mateListMiddleIndex].Desc;
	}
	private void MakeMateContractList()
	{
		_mateContract.Clear();

		foreach (KeyValuePair<int, LSHandler.MateServant> ms in LSHandler.Inst.mateServants)
		{
			if(LSHandler.Inst.serverTime <ms.Value.iExpire)
			{
				_mateContract.Add(ms.Value);
			}
		}

	}
	private void LoadMateImage()
	{
		// With fewer than five in-service mates, the remaining views keep whatever image they had.
		for (int i = 0; i < 5; i++)
		{
			if (_mateList.Count > i)
			{
				// Copies the loop variable so each load callback writes into its own view.
				int index = i;
				ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(_mateList[index].ServantID, ServantImageType.Battle), (Texture tex) =>
				{ 
					_mateImageList[index].image = tex;
					// 색 변경
					if (_mateImageListMiddleIndex == index)
					{
						_mateImageList[index].backgroundColor = new Color(1f, 1f, 1f, 1f);
					}
					else
					{
						_mateImageList[index].backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.8f);
					}
				});
			}
			
		}
	}
	private void LoadMateDtData()
	{
		_mateList.Clear();
		foreach (var mate in Datatable.Inst.dtMate)
		{
			if (mate.Value.onService != 0)
			{
				_mateList.Add(mate.Value);
			}
		}
	}
	protected override void HideAnimationAfterLodeNewScene(System.Action endOfHideAnimation)
	{
		// Hands control on at once, with no hide animation.
		endOfHideAnimation();
	}

	public override void DestroyScene()
	{
		base.DestroyScene();
	}

	protected override void ShowAnimation(System.Action endOfShowAnimation, System.Action endedShowAnimationEvent)
	{
		// An empty action is passed to the base in place of endedShowAnimationEvent.
		base.ShowAnimation(endOfShowAnimation, () =>
		{
		});

	}
	#endregion

	#region callbackMethod
	private void TouchMoveRightMateList(UIButton btn)
	{
		if (_isAnimation)
		{
			return;
		}
		_isAnimation = true;
		int _middleIndex = 2;
		int startpoint = -_middleIndex;
		int endPoint = 5;
		int mateListIndex = 0;
		int mateImageListIndex = 0;
		int nextMateImageListIndex = 0;
		// Offsets run from +2 down to -2 around the middle view. Each view at offset +2 to -1
		// slides to the current position of the view one offset lower. The view at -2 moves
		// instantly to the last position. Handling it last means the -1 view has already read its
		// original position before it moves.
		for (int i = endPoint - 1; i > -1; i--)
		{
			mateImageListIndex = MateImageListIndexChooser(_mateImageListMiddleIndex , startpoint+i);
			nextMateImageListIndex = MateImageListIndexChooser(_mateImageListMiddleIndex , startpoint + i - 1);
			if (i > 0)
			{
				// 이미지 레이블 왼쪽으로 이동하는 기능(맨오른쪽 일 때는)
				_mateImageList[mateImageListIndex].ChangePositionAnimation(0.3f, _mateImageList[nextMateImageListIndex].transform.localPosition.x,
					_mateImageList[nextMateImageListIndex].transform.localPosition.y);

				// Offset +1 becomes the new middle, so it is brightened and all the others dimmed.
				if (i == 3)
				{
					// 색 변경
					_mateImageList[mateImageListIndex].backgroundColor = new Color(1f, 1f, 1f, 1f);
				}
				else
				{
					_mateImageList[mateImageListIndex].backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.8f);
				}
			}
			else if (i == 0)
			{
				// 메이트 이미지 레이블 마지막 포지션으로 이동 후 처음 포지션으로 순간 이동 -> 애니메이션 끝 -> 왼쪽으로 이동 -> 마무리
				_mateImageList[mateImageListIndex].ChangePositionAnimation(0, LastImageViewPositionObject.transform.localPosition.x,
					LastImageViewPositionObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear ,() =>
					{
						// The lock is released 0.3 seconds after the instant move, which matches
						// the length of the slides.
						Invoke("finishAni", 0.3f);
					});
			}
		}
		// Example with five views and middle 2: views 4, 3, 2 and 1 slide left, view 0 jumps to
		// the end, and the middle becomes 3. Offset +2 from 3 wraps to view 0, which then receives
		// the mate two places after the new middle.
		_mateImageListMiddleIndex++;
		_mateListMiddleIndex++;

		// 메이트 이미지 인덱스 초과시 처음 인덱스로 변경
		if (_mateImageListMiddleIndex > _mateImageList.Count - 1)
		{
			_mateImageListMiddleIndex = 0;
		}

		// 메이트 리스트 인덱스 초과시 처음 인덱스로 변경
		if (_mateListMiddleIndex > _mateList.Count - 1)
		{
			_mateListMiddleIndex = 0;
		}

		// 보여지지 않는 다른 메이트 데이터 이미지 추가
		int newMateImageIndex = 4;

		mateListIndex = MateListIndexChooser(_mateListMiddleIndex, startpoint + newMateImageIndex);
		mateImageListIndex = MateImageListIndexChooser(_mateImageListMiddleIndex, startpoint + newMateImageIndex);


		ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(_mateList[mateListIndex].ServantID, ServantImageType.Battle), (Texture tex) =>
		{
			_mateImageList[mateImageListIndex].image = tex;
		});

		// Unlike the left move, the contract list is rebuilt before the name and button are
		// refreshed.
		MakeMateContractList();
		SetMateNameAndContractStae();
		SetMateIntroduce();
	}

   

	/// <summary>
	/// startpoint + _middleIndex is 0, so this always uses the mate at the middle list index. If
	/// the servant table lacks its ServantID, the name label keeps its previous text.
	/// </summary>
	private void SetMateNameAndContractStae()
	{
		int _middleIndex = 2;
		int startpoint = -_middleIndex;
		

		int mateListIndex = 0;

		mateListIndex = MateListIndexChooser(_mateListMiddleIndex, startpoint + _middleIndex);

		if (Datatable.Inst.dtServant.ContainsKey(_mateList[mateListIndex].ServantID))
		{
			mateNameLabel.text = Datatable.Inst.dtServant[_mateList[mateListIndex].ServantID].Name;
		}

		mateApplicationButton.SetData(_mateList[mateListIndex]);
	}
   
	private void finishAni()
	{
		_isAnimation = false;
	}

	private void TouchMoveLeftMateList()
	{
		if (_isAnimation)
		{
			return;
		}
		_isAnimation = true;
		int _middleIndex = 2;
		int startpoint = -_middleIndex;

		int mateListIndex = 0;
		int mateImageListIndex = 0;
		int nextMateImageListIndex = 0;
		// The mirror of the right move. Offsets -2 to +1 slide to the next higher offset's
		// position, and +2 moves instantly to the first position last. Offset -1 becomes the
		// bright middle. Afterwards the middle index drops by one and the view that was at +2 sits
		// at -2, where the mate two before the new middle is loaded.
		for (int i = 0; i < 5; i++)
		{
			mateImageListIndex = MateImageListIndexChooser(_mateImageListMiddleIndex, startpoint + i);
			nextMateImageListIndex = MateImageListIndexChooser(_mateImageListMiddleIndex, startpoint + i + 1);
			if (i < 4)
			{
				// 이미지 레이블 오른쪽으로 이동하는 기능(맨 왼쪽 일 때는)
				_mateImageList[mateImageListIndex].ChangePositionAnimation(0.3f, _mateImageList[nextMateImageListIndex].transform.localPosition.x,
					_mateImageList[nextMateImageListIndex].transform.localPosition.y);
				if (i == 1)
				{
					// 색 변경
					_mateImageList[mateImageListIndex].backgroundColor = new Color(1f, 1f, 1f, 1f);
				}
				else
				{
					_mateImageList[mateImageListIndex].backgroundColor = new Color(0.4f, 0.4f, 0.4f, 0.8f);
				}
			}
			else if(i == 4)
			{ 
				// 메이트 이미지 레이블 첫 포지션으로 이동 후 마지막 포지션으로 순간 이동 -> 애니메이션 끝 -> 오른쪽으로 이동 -> 마무리
				_mateImageList[mateImageListIndex].ChangePositionAnimation(0 , FirstImageViewPositionObject.transform.localPosition.x,
					FirstImageViewPositionObject.transform.localPosition.y, UIView.AnimationCurveOption.Linear, () =>
					{
						Invoke("finishAni", 0.3f);
					});
			}
		}
		_mateImageListMiddleIndex--;
		_mateListMiddleIndex--;

		// 메이트 이미지 인덱스 초과시 마지막 인덱스로 변경
		if (_mateImageListMiddleIndex < 0)
		{
			_mateImageListMiddleIndex = _mateImageList.Count - 1;
		}
		// 메이트 리스트 인덱스 초과시 마지막 인덱스로 변경
		if (_mateListMiddleIndex < 0)
		{
			_mateListMiddleIndex = _mateList.Count - 1;
		}
		// 보여지지 않는 다른 메이트 데이터 이미지 추가
		int newMateImageIndex = 0;

		mateListIndex = MateListIndexChooser(_mateListMiddleIndex, startpoint + newMateImageIndex);
		mateImageListIndex = MateImageListIndexChooser(_mateImageListMiddleIndex, startpoint + newMateImageIndex);

		ResourceManager.Inst.LoadTexture(DatatableManager.GetServantImageNameByID(_mateList[mateListIndex].ServantID, ServantImageType.Battle), (Texture tex) =>
		{
			_mateImageList[mateImageListIndex].image = tex;
		});
		SetMateNameAndContractStae();
		MakeMateContractList();
		SetMateIntroduce();
	}

	// 순환 적용을 위해 인덱스 순환으로 수정
	private int MateImageListIndexChooser(int index , int value)
	{
		int newindex = index;
		newindex += value;

		if (newindex < 0)
		{
			newindex = _mateImageList.Count + newindex;
		}
		else if (newindex > _mateImageList.Count - 1)
		{
			newindex = newindex - (_mateImageList.Count - 1) - 1;
		}
		return newindex;
	}
	// 순환 적용을 위해 인덱스 순환으로 수정
	private int MateListIndexChooser(int index, int value)
	{
		int newindex = index;
		newindex += value;

		if (newindex < 0)
		{
			newindex = _mateList.Count + newindex;
		}
		else if (newindex > _mateList.Count - 1)
		{
			newindex = newindex - (_mateList.Count - 1) - 1;
		}
		return newindex;
	}

	private void TouchBackButton(UIButton button)
	{
		SceneManager.Inst.BackSceneAsync(1, true);
	}
	private void TouchMateApply(UIButton btn)
	{
	}
	#endregion

}
