/*
 * Gives a shorter static name to __Datatable.GameSettingEx.Inst.
 */
using UnityEngine;

public class GameSetting {
    public static __Datatable.GameSettingEx Inst{
		get{
			return __Datatable.GameSettingEx.Inst; 
		}
	}
}
