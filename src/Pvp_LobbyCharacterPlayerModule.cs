/*
 * Three small enums: a check on/off flag, dialog box kinds with Max as the count 5, and an
 * election period yes/no.
 */
using UnityEngine;

public enum ConActiveCheck
{
    NonCheck = 0,
    Check
};

public enum DialogBoxType
{
    Title = 0,
    ServantDialog,
    PCDialog,
    Narration,
    TutorialOnly,
    Max,
};

public enum ElectionPeriod
{
    NotPeriod,
    Period
};
