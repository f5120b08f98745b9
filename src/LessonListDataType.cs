/*
 * Plain data record for one lesson list row: lesson id and type, display name, thumbnail image
 * name, grade level and its cap, progress as current over max, AP cost and info text.
 */
using UnityEngine;

public class LessonListDataType
{
    public int idLesson = 0;
    public int lessonType = 0;
    public string lessonName = default(string);
    public string thumbImage = default(string);
    public long gradeLv = 0;
    public long gradeMaxLv = 0;
    public long max = 0;
    public long current = 0;
    public long ApCost = 0;
    public string info = default(string);
}
