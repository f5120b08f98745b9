/*
 * Gives a shorter static name to __Datatable.PvPSettingEx.Inst.
 */
using UnityEngine;

public class PvPSetting {
    public static __Datatable.PvPSettingEx Inst{
		get{
			return __Datatable.PvPSettingEx.Inst; 
		}
	}
}
