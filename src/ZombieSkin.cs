/*
 * A skin with empty hooks; only the shared SkinBase texture and bump effect settings take effect.
 */
using UnityEngine;

public class ZombieSkin : SkinBase
{
    protected override void ApplySkinExtra()
    {
    }

    protected override void ApplySkinExtra(GameObject phero, GameObject madu, bool skinDisplayOnly)
    {
    }

    protected override void RemoveSkinExtra()
    {
    }

    protected override void RemoveSkinExtra(bool skinDisplayOnly)
    {
    }
}
