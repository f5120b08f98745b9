/*
 * Crossfades home background images over a day, driven by the device clock. Init loads one texture
 * per imageIndex entry and rescales the day length and the boundary times in imageTime by speed.
 * Only when it holds one texture per boundary does it schedule UpdateBackgroundImage to repeat.
 * Each update finds the interval holding the current time of day, shows the earlier image under
 * the later one, fades the later one in across that interval and refreshes the clock label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HomeBackgroundViewManager : MonoBehaviour
{
	private List<Texture> backgroundImage = new List<Texture>();

	public UIImageView leftBackgroundImageView1;

	public UIImageView leftBackgroundImageView2;

	public UIImageView rightBackgroundImageView1;

	public UIImageView rightBackgroundImageView2;

	public UILabel timeLabel;

	private int[] imageIndex = new int[]
	{
		3,
		2,
		0,
		0,
		1,
		2,
		3
	};

	private long dayMillis = Defines.OneDayMillis;

	/// <summary>
	/// Milliseconds from the start of the day, in ascending order so the search can stop at the
	/// first later boundary; 7 hours is 25,200,000.
	/// </summary>
	private long[] imageTime = new long[]
	{
		6L * HomeBackgroundViewManager.hour + 59L * HomeBackgroundViewManager.minute + 45L * HomeBackgroundViewManager.second,
		7L * HomeBackgroundViewManager.hour,
		7L * HomeBackgroundViewManager.hour + 15L * HomeBackgroundViewManager.second,
		10L * HomeBackgroundViewManager.hour,
		18L * HomeBackgroundViewManager.hour + 59L * HomeBackgroundViewManager.minute + 45L * HomeBackgroundViewManager.second,
		19L * HomeBackgroundViewManager.hour,
		19L * HomeBackgroundViewManager.hour + 15L * HomeBackgroundViewManager.second
	};

	private float speed = 1f;

	private static long hour = 3600000L;

	private static long minute = 60000L;

	private static long second = 1000L;

	public void Init()
	{
		foreach (int index in this.imageIndex)
		{
			if (GameSetting.Inst.HomeList.Count > index)
			{
				ResourceManager.Inst.LoadTexture(GameSetting.Inst.HomeList[index], delegate(Texture tex)
				{
					if (tex != null)
					{
						this.backgroundImage.Add(tex);
						SceneManager.Inst.AddAlwaysTexture(tex);
					}
				});
			}
		}
		// At speed 2 the day and every boundary are halved, so the whole cycle runs twice as fast.
		this.dayMillis = (long)((double)this.dayMillis / (double)this.speed);
		for (int j = 0; j < this.imageTime.Length; j++)
		{
			this.imageTime[j] = (long)((double)this.imageTime[j] / (double)this.speed);
		}
		if (this.imageTime.Length != this.backgroundImage.Count)
		{
			Debug.LogWarning(AL.Logger.Write(new object[]
			{
				"Failed Make HomeImage"
			}));
			return;
		}
		this.UpdateBackgroundImage();
		// First repeat after 1 second, then every 0.03 seconds.
		base.InvokeRepeating("UpdateBackgroundImage", 1f, 0.03f);
	}

	private void UpdateBackgroundImage()
	{
		this.UpdateTimeLabel(AL.Util.Millis % this.dayMillis);
		long passTime = 0L;
		long remainTime = 0L;
		long timeOfDay = AL.Util.Millis % this.dayMillis;
		long wrapGap = this.dayMillis - this.imageTime[this.imageTime.Length - 1];
		for (int i = 0; i < this.imageTime.Length; i++)
		{
			if (timeOfDay < this.imageTime[i])
			{
				// At 08:00 the first later boundary is 10:00, so passTime is the time since
				// 07:00:15 and remainTime is 2 hours. Before the first boundary, the interval
				// began at the previous day's last boundary, so wrapGap adds the span from that
				// boundary to midnight.
				passTime = ((i >= 1) ? (timeOfDay - this.imageTime[i - 1]) : (timeOfDay + wrapGap));
				remainTime = this.imageTime[i] - timeOfDay;
				this.SetBackgroundImageView(i, passTime, remainTime);
				return;
			}
		}
		// After the last boundary, the interval runs through midnight to the first boundary and
		// fades toward image 0.
		passTime = timeOfDay - this.imageTime[this.imageTime.Length - 1];
		remainTime = this.dayMillis - timeOfDay + this.imageTime[0];
		this.SetBackgroundImageView(0, passTime, remainTime);
	}

	private void SetBackgroundImageView(int index, long passTime, long remainTime)
	{
		// Interval 0 fades from the last image.
		int previousIndex = (index >= 1) ? (index - 1) : (this.backgroundImage.Count - 1);
		this.leftBackgroundImageView1.image = this.backgroundImage[previousIndex];
		this.rightBackgroundImageView1.image = this.backgroundImage[previousIndex];
		this.leftBackgroundImageView2.image = this.backgroundImage[index];
		this.rightBackgroundImageView2.image = this.backgroundImage[index];
		// 0 at the interval's start, 1 at its end and 0.5 halfway through.
		float alpha = (float)passTime / (float)(remainTime + passTime);
		this.rightBackgroundImageView2.alpha = alpha;
		this.leftBackgroundImageView2.alpha = alpha;
	}

	private void UpdateTimeLabel(long currentTime)
	{
		if (!this.timeLabel.gameObject.activeInHierarchy)
		{
			return;
		}
		// speedScale is the inverse of speed. At speed 1, 27,000,000 ms gives 7 hours and 450
		// minutes, which is 30 modulo 60, so the label reads "07:30".
		float speedScale = this.dayMillis / (float)Defines.OneDayMillis;
		int hours = (int)(currentTime / (3600f * speedScale * 1000f));
		int minutes = (int)(currentTime / (60f * speedScale * 1000f)) % 60;
		this.timeLabel.text = string.Format("{0:00}:{1:00}", hours, minutes);
	}
}
