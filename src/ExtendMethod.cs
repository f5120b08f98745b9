/*
 * Gathers static extension helpers used across the game's scripts. None of them keeps state, so
 * each call reads or changes only the objects passed in. Scene helpers find transforms by name or
 * by slash-separated path, and look up or add components up and down the hierarchy. They also
 * reparent with or without resetting the local pose, and set layers, sorting and alpha on whole
 * subtrees. Tween helpers give LeanTween a start value, end value and duration, and write each
 * update back into an alpha or slider value; the text and grid helpers split delimited strings
 * into numbers, vectors and colours, and read a [y, x] array with bounds checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class ExtendMethod
{
  /// <summary>
  /// Returns the existing T on the component's GameObject and adds one only when none is found, so
  /// repeated calls never stack duplicate T components.
  /// </summary>
  public static T GetOrAddComponent<T>(this UnityEngine.Component child) where T : Component{
        T result = child.GetComponent<T>();

        if( result == null ){
            result = child.gameObject.AddComponent<T>();
        }

        return result;
  }

  /// <summary>
  /// Same get-or-add rule as the Component overload, starting from the GameObject itself.
  /// </summary>
  public static T GetOrAddComponent<T>(this UnityEngine.GameObject child) where T : Component{
        T result = child.GetComponent<T>();

        if( result == null ){
            result = child.AddComponent<T>();
        }

        return result;
  }

  public static T GetOrAddComponent<T>(this UnityEngine.Transform child) where T : Component{
        T result = child.GetComponent<T>();

        if( result == null ){
            result = child.gameObject.AddComponent<T>();
        }

        return result;
  }

  /// <summary>
  /// Walks upward one level per call: if this object has no T, the search continues from the parent
  /// transform, and reaching the root without a match yields null.
  /// </summary>
  public static T GetComponentInParent<T>(this UnityEngine.Component child) where T : Component{
        T result = child.GetComponent<T>();

        if( result == null ){
            if (child.transform.parent != null) {
                return child.transform.parent.GetComponentInParent<T>(); 
            }
            else return null;
        }
    
    return result;
  }

   /// <summary>
   /// Same upward walk, starting from a GameObject; the first hop goes through its parent
   /// Transform.
   /// </summary>
   public static T GetComponentInParent<T>(this UnityEngine.GameObject child) where T : Component{
        T result = child.GetComponent<T>();

        if( result == null ){
            if (child.transform.parent != null) {
                return child.transform.parent.GetComponentInParent<T>();
            }
            else return null; 
        }

        return result;
  }


  // 자식중에서 특정 이름의 오브젝트를 찾는다.
    public static Transform FindInAllChilds(this Transform child, string name) {
        // Transform.Find tests the direct children first, and Find also accepts a '/' path
        // relative to the node. Only after that does the search descend depth-first into each
        // child in sibling order, so at each level a direct child wins over any grandchild.
        // Returns null when nothing matches.
        Transform result = child.Find(name);

        if( result != null )
            return result;

        for( int i = 0; i < child.childCount; i ++ ) {
            result = FindInAllChilds(child.GetChild(i), name);
            if( result != null )
                return result;
        }

        return null;
    } 

  // 그 오브젝트를 포함하여 모든 하위 객체들을 레이어를 재설정해준다.
   public static void SetLayerAll(this GameObject child, int nLayer){
            // Sets this object's layer and recurses through every child by index, so inactive
            // descendants are relayered too.
            child.layer = nLayer;

            for( int i = 0; i < child.transform.childCount; i ++ ) {
                SetLayerAll(child.transform.GetChild(i).gameObject, nLayer);
            }
    }

   public static void SetLayerAll(this GameObject child, string _layerName){
        // NameToLayer returns -1 for a layer name the project does not define, and that case is
        // reported through the error log.
        int nLayer = LayerMask.NameToLayer(_layerName);

        if (nLayer < 0)
        {
            Debug.LogError("Not Exist Layer.. " + _layerName);
        }

        child.SetLayerAll(nLayer);
    }


   public static T GetComponentInChildren<T>(this Component child, string strName) where T : Component{
      // Returns the first T from GetComponentsInChildren whose GameObject name matches exactly, or
      // null. That call includes this object and, by its default, skips inactive children.
      T[] allComponents = child.GetComponentsInChildren<T>();

        if (allComponents != null)
        {
            for (int i = 0; i < allComponents.Length; i++)
            {
                if (allComponents[i].name == strName)
                    return allComponents[i];
            }
        }

        return null;
    }

   public static List<T> GetAllComponents<T>(this Component me) where T : Component{
        List<T> arr = new List<T>();

        // The component on this object goes first in the list, followed by every other T that
        // GetComponentsInChildren returns.
        T thisOne = me.GetComponent<T>();
        if (thisOne != null)
        {
            arr.Add(thisOne);
        }

        T[] children = me.GetComponentsInChildren<T>();
        if (children != null && children.Length > 0)
        {
            arr.AddRange(children.Where(c => c != thisOne));
        }

        return arr;
    }

  // 이름(Path)에 해당하는 컴포턴트 찾기 널브로 시작
   public static T FindTransRecursively<T>(this Component me, string name, bool isError = false) where T : Component{
         // 정답 넘김
        Transform found = me.FindTransRecursively(name,isError);
        return found != null ? found.GetComponent<T>() : null;
    } 

 // 이름(Path)에 해당하는 컴포턴트 찾기 널브로 시작
   public static Transform FindTransRecursively(this Component me, string name, bool isError = false){
      // Resolves a path such as "Panel/Button" one segment at a time, with slash or backslash as
      // the separator. It first finds the first Panel depth-first under this transform, this
      // transform included. It then finds the first Button under that Panel.
      Transform find    =  me.transform;
  
      string[] sTrans   = name.Split('/','\\'); 

      Transform tOldFind = null;

      if (sTrans.Length == 0)
      {
          Transform result = FindTransDeepRecursively(find, name, isError);
          if (result == null) return result;
          else tOldFind = result;
      }
      else
      {
          for (int i = 0; i < sTrans.Length; i++)
          {
            Transform result = FindTransDeepRecursively(find, sTrans[i], isError);

            // A segment that cannot be found ends the walk, and the whole lookup returns null even
            // if later segments exist elsewhere.
            if (null == result) { tOldFind = null; break; }

            // The next segment's search starts at the match itself. Because the deep search tests
            // its starting node first, a repeated segment such as "A/A" resolves to the same A.
            find = result.transform; 

            tOldFind = result;
          }
      } 

      if (  null == tOldFind )
      {
         return null;
      }

      return tOldFind; 
  }
 
    private static Transform FindTransDeepRecursively( Transform parent, string name, bool isError = false)
    {
        // Tests the node's own name before its children, so the search is pre-order depth-first:
        // an earlier sibling's whole subtree is searched before the next sibling.
        if (parent.name.Equals(name))
        {
            return parent;
        }

        int iChildCount = parent.transform.childCount;
       
        for( int i = 0; i < iChildCount; ++i )
        {
            // Children are searched with isError false, so one failed lookup logs a single error
            // from the top call rather than one per visited node.
            Transform result = FindTransDeepRecursively(parent.GetChild(i), name, false);
            
            if (null != result)
            {
                return result;
            }
        }

        if (isError) Debug.LogError("Not Find " + name);

        return null;
    }

  // 특정 트랜스폼의 상위 객체들 중에 특정 컴포넌트가 있는지 찾는다.
  public static T FindInParents<T>(this Component me) where T : Component{
    Transform result = me.transform;

    if (result == null)
    {
        return null;
    }

    // A T on this transform itself counts as a match before any parent is checked.
    T compResult = result.GetComponent<T>();

    if (compResult != null)
    {
       return compResult;       
    }  

    Transform parent =   null;

    // The loop body is empty: the condition stops once a component is found or the root is passed,
    // and the update clause reads T from the current parent and then steps up. Trace: self lacks T
    // and parent P has it. With parent = P, the update reads P's T and moves to P.parent, then the
    // condition fails on the non-null result, which is returned.
    for(parent = result.parent; 
        parent != null && compResult == null;
        compResult = parent.gameObject.GetComponent<T>(), parent = parent.parent )
    {   
    }

    return compResult;        
    }

  // 위치 리셋
   public static void ResetLocalPosition(this Transform me){
      me.localPosition = Vector3.zero;
  }

  // 회전 스키일 위치 리셋
   public static void Reset(this Transform me){
      // Unparenting first puts the transform at the scene root, so the local scale and position
      // set next are also its world values. The object ends up at the origin with unit scale and
      // no rotation.
      me.SetParent(null);
      me.rotation = Quaternion.identity;
      me.localScale = Vector3.one;
      me.localPosition = Vector3.zero;
  }

  // 스케일 리셋
   public static void ResetLocalScale(this Transform me){
      me.localScale = Vector3.one;
  }  

  // parent 로 me 의 child 를 결정함. 
  public static void SetChild(this Transform me, Transform child){
    // SetParent with one argument keeps the child's world position, rotation and scale, so its
    // local values change to match the new parent; AddChild below does the opposite.
    child.SetParent(me);
  }

  public static void SetChild(this GameObject me, Transform child){
    child.SetParent(me.transform);
  }

  public static void SetChild(this Transform me, GameObject child){
    child.transform.SetParent(me);
  }

    public static void SetChild(this GameObject me, GameObject child){
    child.transform.SetParent(me.transform);
  }


  public static void AddChild(this Transform me, Transform child){
    // Passing false keeps the child's local values instead of its world pose. The following lines
    // then overwrite them, so the child sits at the parent's origin with unit scale and no local
    // rotation.
    child.SetParent(me, false);

    child.localPosition = Vector3.zero;

    // For UI elements a zero localPosition need not mean a zero anchoredPosition, which is
    // measured from the anchors, so that is zeroed as well.
    RectTransform castRect = child as RectTransform;
    if(castRect != null)
    {
       castRect.anchoredPosition = Vector2.zero;
    }



    child.localScale = Vector3.one;
    child.localRotation = Quaternion.identity;
  }


  /// <summary>
  /// The GameObject, Component and Transform overloads below all forward to the Transform version,
  /// so any change to the reset rules belongs there.
  /// </summary>
  public static void AddChild(this GameObject me, Transform child){
    me.transform.AddChild(child);
  }

  public static void AddChild(this Transform me, GameObject child){
    me.AddChild(child.transform);
  }

  public static void AddChild(this GameObject me, GameObject child){
    me.transform.AddChild(child.transform);
  }


  public static void AddChild(this Component me, Component child){
    me.transform.AddChild(child.transform);
  }

   public static void AddChild(this GameObject me, Component child){
    me.transform.AddChild(child.transform);
  }

  public static void AddChild(this Component me, GameObject child){
    me.transform.AddChild(child.transform);
  }

   public static void AddChild(this Transform me, Component child){
    me.AddChild(child.transform);
  }

   public static void AddChild(this Component me, Transform child){
    me.transform.AddChild(child);
  }

  public static void AddWorldPos(this Transform me, Vector3 pos){
    // Adds the offset in world space, so the parent's rotation and scale affect neither the
    // direction nor the distance moved.
    me.position = me.position + pos;
  }

  // UI 일때 쓰는 함수이다.
  public static void SetAnchoredPosXY(this RectTransform me, Vector3 _pos){
      // The Vector3 is converted to Vector2 on assignment, dropping its z component.
      me.anchoredPosition = _pos;
  }

   public static void SetAnchoredPosXY(this RectTransform me, Vector2 _pos){
      me.anchoredPosition = _pos;
  }

  public static void SetSizeDeltaX(this RectTransform me, float deltaX){
    // Changes only the x part of sizeDelta and keeps the current y; with stretched anchors this is
    // an offset from the anchor span rather than an absolute width.
    me.sizeDelta = new Vector2(deltaX, me.sizeDelta.y);
  }

  public static void SetSizeDeltaY(this RectTransform me, float deltaY){
    me.sizeDelta = new Vector2(me.sizeDelta.x, deltaY);
  }

  public static float GetHeight(this RectTransform me){
      // Takes the highest world-space corner y minus the lowest, so the result is in world units
      // and reflects scaling and rotation. Example: corners at y 2, 2, 5, 5 give 3.
      var corners = new Vector3[4];
      me.GetWorldCorners(corners);
    
      Rect _rect = new Rect() ;

      System.Collections.Generic.List<float> _heightList = new List<float>();

      foreach(Vector3 corner in corners){
            _heightList.Add(corner.y);
      }
      _rect.yMax = Mathf.Max(_heightList.ToArray());
      _rect.yMin = Mathf.Min(_heightList.ToArray());

      return _rect.height;
  }

// Camera.main.WorldToScreenPoint(go.transformposition);로 구할 수 있었던 기존 Screen 좌표를.. 구현해준다.
  public static Vector3 GetScreenPosition(this Transform me, Camera _camera){
      // WorldToScreenPoint returns pixel coordinates, with z holding the distance in world units
      // from the camera.
      return _camera.WorldToScreenPoint(me.position);
  }

  public static void SetSortdLyaerOrder(this GameObject _me, string _LayerName, int _orderInLayer ){

      // Gives every Renderer from GetComponentsInChildren, this object included, the same sorting
      // layer and order, so no relative ordering inside the subtree is kept.
      var arrRenderer = _me.GetComponentsInChildren<Renderer>();
      
      if(arrRenderer != null){
        foreach(var item in arrRenderer){
            item.sortingLayerName = _LayerName;
            item.sortingOrder = _orderInLayer;
        }
      }
  }

  public static void SetAlpha(this UnityEngine.UI.Graphic _me, float _alpha){
      // Color is a struct, so the copy is edited and assigned back; assigning _me.color.a directly
      // would not compile.
      var c =_me.color;
      c.a = _alpha;

      _me.color = c;
  }

  public static float GetAlpha(this UnityEngine.UI.Graphic _me){
      return _me.color.a ;
  }

  public static void SetAlpha(this TextMesh _me, float _alpha){
      var c =_me.color;
      c.a = _alpha;

      _me.color = c;
  }

  public static void SetAlpha(this SpriteRenderer _me, float _alpha){
      var c =_me.color;
      c.a = _alpha;

      _me.color = c;
  }
/// <summary>
  /// 충돌 검출 √
  /// </summary>
  /// <param name="A"> 사각형 A</param>
  /// <param name="B"> 사각형 B</param>
  /// <returns> 겹치면 true, 겹치지 않으면 false</returns>
  public static bool Intersect(this Rect A, Rect B)
  {
      // 1. 중점과의 거리 구하기
      float width = .5f * (A.width + B.width);
      // Two rectangles overlap when the gap between their centres on each axis is at most half the
      // sum of their sizes on that axis. Example: two 2 by 2 rectangles centred at (0, 0) and
      // (1.5, 0) have half-sums of 2 and 2 and gaps of 1.5 and 0, so they overlap. Because the
      // test uses <=, rectangles that only touch also count.
      float height = .5f * (A.height + B.height);

      float distanceX = A.center.x - B.center.x;
      float distanceY = A.center.y - B.center.y;

      if( Mathf.Abs(distanceX) <= width && Mathf.Abs(distanceY) <= height )
      {
          return true;
      }

      return false;
  }

   // 사각형 내 좌표 검출[사각형범위4개 < 좌표1개]
   public static bool IsInside(this UnityEngine.Rect _rc,UnityEngine.Vector2 _point)
   {
       //점이 사각형 내부에 있는지 검사
       return (_point.x >= _rc.xMin  && _point.x < _rc.xMax)  && (_point.y >= _rc.yMin  && _point.y < _rc.yMax) ;
   }

   public static T GetAtSafe<T>(this List<T> _list, int _index)  where T : class
   {
       // A negative index, or one at or past Count, gives null instead of throwing.
       if (_list.Count > _index && _index >= 0) //넘지 않는다.
       {
           return _list[_index] as T;
       }
       return null as T;
   }

   public static  string[]  Split(this string _me, char _token){
        
       // Empty entries are dropped, so "1,,2" split on ',' yields two parts, not three.
       return _me.Split(new char[] { _token }, StringSplitOptions.RemoveEmptyEntries );
   }

   public static  void  GetInts(this string _me, char _token, ref List<int> list){

       if(_me != null){
            // Results are appended to the caller's list without clearing it, and a null string
            // leaves the list unchanged. Int32.Parse throws on a part that is not a whole number,
            // so "1;x" split on ';' adds 1 and then throws.
            string[] strArray = _me.Split(new char[] { _token }, StringSplitOptions.RemoveEmptyEntries );
            if(strArray != null && strArray.Length > 0){
                foreach(var tokenValue in strArray){
                    list.Add(Int32.Parse(tokenValue));
                }
            }
        } 
   }

   public static  void  GetFloats(this string _me, char _token, ref List<float> list){

       if(_me != null){
       
            // float.Parse reads each part by the current culture's number format. A part it cannot
            // read throws after the earlier parts were already appended.
            string[] strArray = _me.Split(new char[] { _token }, StringSplitOptions.RemoveEmptyEntries );
            if(strArray != null && strArray.Length > 0){
                foreach(var tokenValue in strArray){
                    list.Add(float.Parse(tokenValue));
                }
            }
            } 
   }

    public static  List<double>  GetDoubles(this string _me, char _token){

        // Unlike GetInts and GetFloats, this builds and returns a new list, which is empty for a
        // null or all-delimiter string.
        List<double> _returnList = new List<double>();

       if(_me != null){
       
            string[] strArray = _me.Split(new char[] { _token }, StringSplitOptions.RemoveEmptyEntries );
            if(strArray != null && strArray.Length > 0){
                foreach(var tokenValue in strArray){
                    _returnList.Add(double.Parse(tokenValue));
                }
            }
            } 
        return _returnList;
   }

    public static  List<string>  GetStrings(this string _me, char _token){

        // Same splitting as GetDoubles, but the parts are kept as text.
        List<string> _returnList = new List<string>();
        
       if(_me != null){
       
            string[] strArray = _me.Split(new char[] { _token }, StringSplitOptions.RemoveEmptyEntries );
            if(strArray != null && strArray.Length > 0){
                foreach(var tokenValue in strArray){
                    _returnList.Add(tokenValue);
                }
            }
            } 
        return _returnList;
   }

   public static Vector2 GetVector2(this string _me, string _token){

         // Fewer than two parts leave the result at Vector2.zero, and parts after the second are
         // ignored. Example: "1.5|2|9" with token "|" gives (1.5, 2).
         Vector2 _reValue = Vector2.zero;

        if(_me != null){
            string[] strArray = _me.Split(new string[] { _token }, StringSplitOptions.RemoveEmptyEntries );
            
            if(strArray != null && strArray.Length > 1){
                    _reValue = new Vector2();
                    _reValue.x = float.Parse(strArray[0]);
                    _reValue.y = float.Parse(strArray[1]);
                
            }
        }

        return _reValue;
   }


   public static Color GetColor(this string _me, string _token){
      // Reads r, g, b and a in that order straight into Color's float channels, so "1,0.5,0,1"
      // with token "," is full red, half green, no blue, opaque. Fewer than four parts leave the
      // result white.
      Color _reValue = Color.white;

        if(_me != null){
            string[] strArray = _me.Split(new string[] { _token }, StringSplitOptions.RemoveEmptyEntries );
            
            if(strArray != null && strArray.Length > 3){
                    _reValue = new Color();
                    _reValue.r = float.Parse(strArray[0]);
                    _reValue.g = float.Parse(strArray[1]);
                    _reValue.b = float.Parse(strArray[2]);
                    _reValue.a = float.Parse(strArray[3]);
            }
        }

        return _reValue;
   }

   public static Sprite FindSprite(this Sprite[] _me, string _name){
        // Linear search by exact name: the first match wins, and null means the array has no
        // sprite of that name.
        foreach (Sprite sprite in _me)
        {
            if (sprite.name.Equals(_name))
            {
                return sprite;
            }
        }
        return null;
   }


    // 'atlasname','spritename'
    public static string GetAtlasName(this string _me){
        // Gives the part before the first comma. A string with no comma comes back whole, so
        // GetSpriteName then returns the same text.
        string[] ar = _me.Split(','); 
        return ar[0];
    }

     // 'atlasname','spritename'
    public static string GetSpriteName(this string _me){
        string[] ar = _me.Split(','); 
        // Takes the last comma-separated part, so "a,b,c" gives "c" while GetAtlasName gives "a".
        return ar[ar.Length - 1];
    }

    public static T GetLeft<T>(this T[,] _Array, int _width, int _height, int _x , int _y) where T: struct
    {
       // The neighbour helpers shift one coordinate by one and defer to GetMember, so a neighbour
       // off the grid comes back as the default value. Upper means y - 1 and bottom means y + 1,
       // so row 0 is the top row.
       return _Array.GetMember(_width, _height, _x -1 , _y);
    }

    public static T GetRight<T>(this T[,] _Array, int _width, int _height,int _x , int _y) where T : struct
    {
       return _Array.GetMember(_width, _height, _x + 1, _y);
    }

    public static T GetUpper<T>(this T[,] _Array, int _width, int _height,int _x , int _y) where T : struct
    {
       return _Array.GetMember(_width, _height, _x , _y - 1);
    }

    public static T GetBottom<T>(this T[,] _Array, int _width,  int _height,int _x , int _y) where T : struct
    {
        return _Array.GetMember(_width, _height, _x , _y + 1);
    }

    public static T GetMember<T>(this T[,] _Array, int _width, int _height, int _x, int _y) where T : struct
    {
        // The array is indexed [y, x], but the bounds come from the caller's width and height, not
        // from the array's own lengths. Example: with width 3 and height 2, (x 3, y 0) is outside
        // and returns default, such as 0 for int.
        if (_x >= 0 && _x < _width && _y >=0 && _y <_height)
        {
            return _Array[_y, _x];
        }
        return default(T); 
    }

    // y / x = Hash  Category 에서 사용... 캔버스 객체들의 Hash 값으로 높이 체크함.
    public static float GetAspectRatio_H_div_W(this Vector2 _this){
        // Height over width, so (100, 200) gives 2; an x of zero gives infinity or NaN under float
        // division rather than an exception.
        return _this.y / _this.x;
    }

    public static bool IsSafe<T>(this List<T> _me) where T : new(){
        // Null and empty lists both return false.
        return ( _me != null && _me.Count > 0 );
    }

    public static void DestroyGameObject(this GameObject _me)
    {
         // Destroy is deferred until the end of the current frame, while the Immediate versions
         // below remove the object at once.
         GameObject.Destroy(_me);
    }

    public static void DestroyGameObject(this Component _me)
    {
        if (_me != null)     GameObject.Destroy(_me.gameObject);
    }

    public static void DestroyImmediateGameObject(this GameObject _me)
    {
        if (_me != null)     GameObject.DestroyImmediate(_me);
    }

    public static void DestroyImmediateGameObject(this Component _me)
    {
        if (_me != null)     GameObject.DestroyImmediate(_me.gameObject);
    }

    public static void Set(ref this Color _me, float r, float g, float b, float a = 1.0f)
    {
        _me.r = r;
        _me.g = g;
        _me.b = b;
        _me.a = a;
    }

    public static void SetDefault<T>( this T[] _me ) 
    {
        // Sets every element to its type's default: null for references, zero for numbers.
        for (int i = 0; i < _me.Length; i++)
        {
            _me[i] = default(T);
        }
    }

    public static bool IsValid<T>(this List<T> _me)
    {
        return (_me != null && _me.Count > 0);          
    } 


    public static bool IsActiveState(this Animator _me, int _shorhash)
    {
        // The transition on layer 0 is checked first, and while it runs, a transition whose
        // userNameHash equals the given hash counts as active. Otherwise the current state's short
        // name hash on layer 0 is compared.
        if(_me.IsInTransition(0))
        {
            if (_me.GetAnimatorTransitionInfo(0).userNameHash == _shorhash)
            {
                return true;
            }
        }
        if (_me.GetCurrentAnimatorStateInfo(0).shortNameHash == _shorhash)
        {
            return true;
        }
        return false;
    }

    public static bool IsGameObjectActive(this List<GameObject> _me)
    {
        // Uses activeSelf, which ignores the state of parents; an empty list returns true.
        for (int i = 0; i < _me.Count; i++)
        {
            if (_me[i].activeSelf == false)
            {
                return false;
            }
        }
        return true;
    }

    public static T GetFrist<T>(this Collider2D[] _me) where T : MonoBehaviour
    {
        T retValue    = null;

        // Returns the T from the first collider in array order whose GameObject has one, or null
        // when none does or the array is empty.
        for (int i = 0; i < _me.Length; i++)
        {   
            retValue = _me[i].GetComponent<T>();
            if (retValue  != null)
            {
                break;
            }
         }
         return retValue;
    }

    public static T GetFrist<T>(this Collider2D _me) where T : MonoBehaviour
    {
        if (_me != null)
        {
             return _me.GetComponent<T>();
        }

        return null;
    }

    public static Vector3 GetRandomPosiontInBoxRange(this BoxCollider2D _box)
    {
        // Picks a uniform point around the transform's position, within half the collider size on
        // x and y. Example: size (4, 2) gives an x offset in [-2, 2] and a y offset in [-1, 1]; z
        // stays the transform's own.
        Vector3 retPos = _box.transform.position;

        float halfWidth = _box.size.x * 0.5f;
        float halfHeight = _box.size.y * 0.5f;

        retPos.x += UnityEngine.Random.Range(-halfWidth, halfWidth);
        retPos.y += UnityEngine.Random.Range(-halfHeight, halfHeight);

        return retPos;
    }

    public static  void  GetNotNULL<T>(this List<T> _me, ref List<T> outList) where T : class{
       // Non-null items are appended in order to the caller's list, which is not cleared first.
       for (int i = 0; i < _me.Count; i++)
        {
            if (_me[i] != null)
            {
                outList.Add(_me[i]);
            }
        }
   }

    public static LTDescr TweenAlpha(this CanvasGroup _me, float fromAlpha, float toAlpha, float time, LeanTweenType _type = LeanTweenType.linear)
    {
        // LeanTween.value interpolates from fromAlpha to toAlpha over time seconds, and the update
        // callback writes each value into the group's alpha. The returned descriptor allows
        // chaining, and the tween is tied to the GameObject for LeanTween.cancel.
        return  LeanTween.value(_me.gameObject, fromAlpha, toAlpha, time).setOnUpdate((float val) => {_me.alpha = val; }).setEase(_type);
    }


        public static  LTDescr TweenAlpha(this UnityEngine.UI.Graphic _me, float fromAlpha, float toAlpha, float time)
    {
        // This overload sets no ease type, so LeanTween's own default easing applies; each value
        // is written through SetAlpha above.
        return  LeanTween.value(_me.gameObject, fromAlpha, toAlpha, time).setOnUpdate((float val) => { _me.SetAlpha(val); });
    }

    public static LTDescr TweenAlpha(this SpriteRenderer _me, float fromAlpha, float toAlpha, float time, LeanTweenType _type = LeanTweenType.linear)
    {
        return LeanTween.value(_me.gameObject, fromAlpha, toAlpha, time).setOnUpdate((float val) => { _me.SetAlpha(val); }).setEase(_type);
    }

    public static bool IsTweening(this int _me)
    {
        // The int is treated as a LeanTween tween id.
        return LeanTween.isTweening(_me);
    }

    public static void cancelTween(this int _me)
    {
        LeanTween.cancel(_me);
        _me = 0;
    }

    public static void SetValue(this UnityEngine.UI.Slider me_,float val, float _time, LeanTweenType _type = LeanTweenType.linear)
    {
        // A positive time tweens from the slider's current value to val, while zero or negative
        // sets it at once. No descriptor is returned.
        if(_time >  0.0f)
        {
            LeanTween.value(
                        me_.gameObject,
                        me_.value, 
                        val, 
                        _time
                    ).setOnUpdate((float v) => {
                           
                           me_.value =  v;

                    }).setEase(_type);
        }
        else
        {
            me_.value = val;
        }
    }

    public static void SetActiveCheck(this GameObject _me, bool active)
    {
        // Calls SetActive only when activeSelf differs from the requested state.
        if (_me.activeSelf != active)
            _me.SetActive(active);
    }

    public static int GetListNotNull<T>(this T[,] me, ref List<T> outLIst)
    {
        // Walks the first dimension in the outer loop and the second in the inner one, so for a
        // [y, x] grid, elements come out row by row. Each non-null element is appended and
        // counted.
        int width = me.GetLength(0);
        int height = me.GetLength(1);
        int count = 0;

        for (int y = 0; y < width; y++)
        {
            for (int x = 0; x < height; x++)
            {
                if (me[y,x] != null)
                {
                    outLIst.Add(me[y, x]);
                    count++;
                }
            }
        }

        return count;
    }

    public static int GetListAll<T>(this T[,] me, ref List<T> outLIst)
    {
        // Appends every element, default values included, and returns GetLength(0) times
        // GetLength(1); for example, a [2, 3] array adds 6.
        int width  = me.GetLength(0);
        int height = me.GetLength(1);
        int count  = 0;

        for (int y = 0; y < width; y++)
        {
            for (int x = 0; x < height; x++)
            {
                outLIst.Add(me[y, x]);
                count++;
            }
        }

        return count;
    }

    public static float ComputeShowTime(this float curAlpha, float time)
    {
       // Lerp clamps its last argument to 0..1, so the show time scales with how transparent the
       // object still is. Example: curAlpha 0.25 with time 1 gives 0.75, and an opaque object gets
       // 0.
       return Mathf.Lerp(0.0f , time, 1.0f - curAlpha );
    }

    public static float ComputeHideTime(this float curAlpha, float time)
    {
        // The reverse of ComputeShowTime: curAlpha 0.25 with time 1 gives 0.25 to fade out.
        return Mathf.Lerp(0.0f, time, curAlpha);
    }


    public static bool IsExistList<T>(this List<T> _me) where T : class{
        // Same null-or-empty test as IsValid, limited to reference element types.
        if(_me != null && _me.Count > 0 ) return true;
 
        return false;
    }

    public static int GetNotZero(this List<int> _me, ref List<int> outList){

        int cnt = 0;

        for(int i = 0; i < _me.Count; i++){
            // Zeros are skipped, and when outList is null nothing is added and 0 is returned.
            if(_me[i] != 0 && outList != null){
                outList.Add(_me[i]);
                cnt++;
            }
        }

        return cnt;
    }

    public static string ToText(this object _me)
    {
        // Passes the object to SUtil.Text and returns its result.
        return SUtil.Text(_me);
    }

   public static void GetChildrens<T>(this Transform _me, ref List<T> list) where T : Component{

        // Looks only at direct children, takes at most one T from each through GetComponent, and
        // appends it to the caller's list.
        for (int i = 0; i < _me.childCount; i++){
            T i_rCompo = _me.GetChild(i).GetComponent<T>();
            if (i_rCompo != null) list.Add(i_rCompo);
        }
   }
}
