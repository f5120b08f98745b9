/*
 * Holds main tutorial step numbers; ENHANCEMENT_COMPLETE sits at step 10.
 */
namespace NewTutorial
{
	public enum TUTORIAL_STEP
	{
		ENHANCEMENT_COMPLETE = 10
	}
}
