/// <summary>
/// Shares brag texts through the device's Twitter app (NativeTwitter) and tells the user whether
/// they were posted; a share the user cancels ends quietly.
/// </summary>
public class ALTwitterManager
{
	private static ALTwitterManager _inst = null;

	public static ALTwitterManager GetInstance()
	{
		if (_inst == null)
		{
			_inst = new ALTwitterManager();
		}
		return _inst;
	}

	public void BragForTwitter(string text)
	{
		NativeTwitter.Share(text, (NativeTwitter.Result result) =>
		{
			switch (result)
			{
				case NativeTwitter.Result.Posted:
					SSAlertView.ShowConfirmAlertView(UIText.TWITTER_BRAG_COMPLETE);
					break;
				case NativeTwitter.Result.Failed:
					SSAlertView.ShowConfirmAlertView(UIText.TWITTER_BRAG_FAILED);
					break;
			}
		});
	}
}
