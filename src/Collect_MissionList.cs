/*
 * Two enums: a collect mission's kind, normal or event, and its state, inactive, active or clear.
 */
using UnityEngine;

public enum CollectMissionType
{
    Normal = 0,
    Event = 1,
};

public enum CollectMissionState
{
    INACTIVE = 0,
    ACTIVE = 1,
    CLEAR = 2,
};
