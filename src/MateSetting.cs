/*
 * Gives a shorter static name to __Datatable.MateSettingEx.Inst.
 */
using UnityEngine;

public class MateSetting {
    public static __Datatable.MateSettingEx Inst{
		get{
			return __Datatable.MateSettingEx.Inst; 
		}
	}
}
