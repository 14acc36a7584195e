/*
 * Extension helpers for floats and ints: step flooring, enum conversion by name, and clamping.
 */
using System;
using UnityEngine;

public static class NumberExtends
{
    public static float KeepUnit(this float self,int unit = 2)
    {
        // Floors to steps of 1/(10*unit), not to decimal places. With unit 2, 3.14159 gives 62/20
        // = 3.1, and -1.23 gives -1.25.
        return Mathf.FloorToInt(self * 10 * (unit ))/(10f*unit);
    }
    
    public static T ToEnum<T>(this int self) where T : struct
    {
        T TEnum;
        // When no member has the value, GetName returns null, TryParse fails and the default of T
        // is returned.
        Enum.TryParse(Enum.GetName(typeof(T), self),true, out TEnum);
        return TEnum;
    }


    public static float GetRange(this float self,float min,float max)
    {
        float clamped = self;
        // If min exceeds max, the max check wins: 5 with a range of 10..0 gives 0.
        if (self < min)
        {
            clamped = min;
        }
        if (self > max)
        {
            clamped = max;
        }

        return clamped;
    }
    public static int GetRange(this int self,int min,int max)
    {
        int clamped = self;
        if (self < min)
        {
            clamped = min;
        }
        if (self > max)
        {
            clamped = max;
        }

        return clamped;
    }
}
