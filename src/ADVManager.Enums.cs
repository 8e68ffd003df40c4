/*
 * Declares three enums nested in the partial ADVManager class, each member with an explicit
 * integer value counting up from zero.
 */
using UnityEngine;

public partial class ADVManager : MonoBehaviour
{
    public enum BustUpShowHideMoveType
    {
        Normal = 0,
        Rising = 1,
        SquatDown = 2,
    }

    public enum CharaPrefabType
    {
        Designated = 0,
        DesignatedTypeB = 1,
        CommonTypeA = 2,
        CommonTypeB = 3,
        CommonTypeC = 4,
        CommonTypeD = 5,
        CommonTypeE = 6,
    }

    /// <summary>
    /// Because every value is written out, reordering these members keeps each member's integer
    /// value unchanged.
    /// </summary>
    public enum ReadScriptMode
    {
        Normal = 0,
        SkipLine = 1,
        SkipBlock = 2,
        Convert = 3,
        Macro = 4,
    }
}
