using UnityEngine;

public class FriendTableViewCell : UITableViewCell
{
	public ServantThumbnail servantThumbnail;
	public UserNameRollingView userNameRollingView;
	public UIImageLabel levelLabel;
	public UILabel lastLoginLabel;

	public void SetData(LSHandler.Friend friend)
	{
		userNameRollingView.SetData(friend.sName, friend.idTrophyItem); // 이름, 칭호 정보을 넣어준다. //
		levelLabel.text = friend.iLV.ToString(); // 단장 레벨 정보을 넣어준다. //

		// 마지막 로그인 정보는 Servant 서버타임에서 뺀 뒤, 시분초 -> 일 수로 변환하여 보여준다. //
		long lastLoginTime = LSHandler.Inst.serverTime - friend.iLastLogin;

		// 로그인 시간이 서버 시간과 크게 차이 안나는 경우 - 클라이언트 연산때문에 //
		if (lastLoginTime < 0)
		{
			lastLoginTime = 0;
		}

		// 밀리 세컨드를 사용하므로 1,000으로 나눠서 초로 변환한다. //
		lastLoginTime = lastLoginTime/1000;
		
		// 마지막 로그인 날짜를 표기한다. //
		long lastLoginHourTime = lastLoginTime/GameDefine.HOUR_SEC;
		if (friend.iLastLogin == 0) // 친구 미등록 상태 //
		{
			lastLoginLabel.text = string.Empty;
		}
		else if (lastLoginHourTime < 24) // 1일 이내 //
		{
			lastLoginLabel.text = DatatableManager.GetUIText(UIText.FRIEND_LAST_LOGIN_TODAY);
		}
		else if (lastLoginHourTime/24 < 30) // 1달 이내 //
		{
			lastLoginLabel.text = string.Format(DatatableManager.GetUIText(UIText.FRIEND_LAST_LOGIN_DAY_AGO), (lastLoginHourTime/24));
		}
		else // 1달 이상 //
		{
			lastLoginLabel.text = string.Format(DatatableManager.GetUIText(UIText.FRIEND_LAST_LOGIN_MONTH_AGO), (lastLoginHourTime/24/30));
		}
		
		// 리더 서번트 idServant = 아이디, isActive = false. isHighest = false
		int readerIdServant = 0;
		if (friend.leader != null)
		{
			readerIdServant = friend.leader.idServant;
		}

		servantThumbnail.setData(readerIdServant, false, false);
	}
}
