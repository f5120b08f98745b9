using System.Collections.Generic;

/// <summary>
/// Holds one album entry; a new instance starts on board theme 1 with an empty open-check list.
/// </summary>
public class AlbumData
{
    public int ServanatKey;                         // 1. 서번트 키
    public int AlbumNum;                            // 2. 도감 번호
    public List<bool> ArousalList = new List<bool>();    // 3. 개방 체크리스트
    public int BackgroundType = 1;  // 4. 보드 테마 (1. 기본)
}
