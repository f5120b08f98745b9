/*
 * Gives a shorter static name to __Datatable.ClubSettingEx.Inst.
 */
using UnityEngine;

public class ClubSetting {
    public static __Datatable.ClubSettingEx Inst{
		get{
			return __Datatable.ClubSettingEx.Inst; 
		}
	}
}
