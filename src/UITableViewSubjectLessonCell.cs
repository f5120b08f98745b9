/*
 * Renders one sub-lesson row from a LessonListDataType: title, level out of max level, AP cost,
 * progress gauge, reward thumbnail, and an info button whose action runs unless a tutorial is in
 * progress.
 */
using System;
using UnityEngine;
using STExtensions;

public class UITableViewSubjectLessonCell : UITableViewCell
{
    [SerializeField]
    private UIImageView ServantImage;

    [SerializeField]
    private UILabel LessonTitleLabel;

    [SerializeField]
    private UIImageLabel RankLabel;

    [SerializeField]
    private UIImageLabel APLabel;

    [SerializeField]
    private Gauge gauge;

    [SerializeField]
    private UIImageView MaxImage;

    [SerializeField]
    private UIImageLabel LessonPercentLabel;

    [SerializeField]
    private LessonRewardThumbnail lessonRewardThumbnil;

    [SerializeField]
    private GameObject NewImage;

    [SerializeField]
    private UIButton InformationButton;

    private Action _buttonAction;

    public void setData(LessonListDataType data, Action buttonAction = null)
    {
        LessonTitleLabel.text = data.lessonName;

        RankLabel.text = data.gradeLv.ToString() + " / " + data.gradeMaxLv.ToString();

        // The percentage is current times 100 divided by max, truncated; e.g. 3 of 10 gives 30%.
        LessonPercentLabel.text = ((int)(data.current * 100 / data.max)).ToString() + "%";
        gauge.maxValue = data.max;
        gauge.currentValue = data.current;

        APLabel.text = data.ApCost.ToString();

        ResourceManager.Inst.LoadTexture(data.thumbImage,
        delegate (Texture obj)
        {
            ServantImage.image = obj;
            // After the texture loads, the renderer's material color is set to black.
            ServantImage.renderer.material.color = Color.black;
        });

        lessonRewardThumbnil.setData(data);

        // The new marker shows while current is zero or less.
        NewImage.SetActive(data.current <= 0);

        InformationButton.gameObject.SetActive(!data.info.IsEmpty());

        _buttonAction = buttonAction;
    }

    private void TouchInformationButton(UIButton button)
    {
        if (TutorialManager.isProgress)
        {
            return;
        }

        if (_buttonAction != null)
        {
            _buttonAction();
        }
    }
}
