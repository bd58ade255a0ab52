/*
 * Groups three value pairs, one each for tap, swipe and charge, built from six floats in that
 * order.
 */
using UnityEngine;

public class ManaCostClass
{
    public CustomVector Tap;
    public CustomVector Swipe;
    public CustomVector Charge;

    public ManaCostClass(float tap1, float tap2, float swipe1, float swipe2, float charge1, float charge2)
    {
        Tap = new CustomVector(tap1, tap2);
        Swipe = new CustomVector(swipe1, swipe2);
        Charge = new CustomVector(charge1, charge2);
    }
}
