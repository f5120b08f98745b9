/// <summary>
/// Lesson categories start at 2, so values 0 and 1 have no name.
/// </summary>
public enum LessonCategory
{
	MagicLesson = 2,
	CraftLesson,
	DayOfWeekLesson,
	EventLesson
}
