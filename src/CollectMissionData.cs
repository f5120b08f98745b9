/*
 * Holds one collect mission's table row, event row, state, and a per-key max-level map.
 */
using System.Collections.Generic;

public class CollectMissionData
{
    public _Datatable.CollectMission    collectMission;
    public __Datatable.CollectMissionEvent collectMissionEvent;
    public CollectMissionState  collectMissionState;
    public Dictionary<long, int> dicMaxLevel = new Dictionary<long, int>();
}
