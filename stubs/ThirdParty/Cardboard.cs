// Stand-in for the Cardboard VR SDK: only the VR mode switch that ThreeDView sets.
public class Cardboard
{
    private static readonly Cardboard sdk = new Cardboard();

    public static Cardboard SDK
    {
        get { return sdk; }
    }

    /// <summary>
    /// Only stores the flag, unlike Cardboard, which also switches stereo rendering.
    /// </summary>
    public bool VRModeEnabled { get; set; }
}
