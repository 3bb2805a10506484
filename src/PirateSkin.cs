/*
 * A skin with no extra behaviour: all four hooks are empty, so only the texture and bump effect
 * settings of SkinBase apply.
 */
using UnityEngine;

public class PirateSkin : SkinBase
{
    protected override void ApplySkinExtra()
    {
    }

    protected override void ApplySkinExtra(GameObject phero, GameObject madu, bool skinDisplayOnly)
    {
        // do nothing
    }

    protected override void RemoveSkinExtra()
    {
    }

    protected override void RemoveSkinExtra(bool skinDisplayOnly)
    {
        // do nothing
    }
}
