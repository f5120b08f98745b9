/*
 * Declares callback signatures for an int change (old, new), a float change with its maximum, a
 * texture, and an on/off flag.
 */
using UnityEngine;

/// <summary>
/// 제네릭형 사용하지않는 델리게이트입니다.
/// https://msdn.microsoft.com/ko-kr/library/ms173175.aspx
/// </summary>
public static class Del
{
    public delegate void Int2_Old_New(int oldVal, int newVal);

    public delegate void Float3_Old_New_Max(float oldVal, float newVal, float Max);

    public delegate void Texture1(Texture tex);

    public delegate void Bool_1(bool enable);
}
