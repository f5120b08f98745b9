using UnityEngine;

public enum IAPType
{
    CrystalCharge = 1,  // 소과금
    FirstDayPackage,    // 소과금
    MonthlyPay,         // 소과금
    GoldCharge
}
