/*
 * Stand-in for the BlacksmithTools plugin, which cannot be had here: a plugin with its GUID, so that
 * the loader finds the dependency that the armour plugins declare, and nothing else.
 */
using BepInEx;

namespace BlacksmithTools
{
    [BepInPlugin("GoldenJude_BlacksmithTools", "BlacksmithTools", "1.0.0")]
    public class Main : BaseUnityPlugin
    {
    }
}
