// Stand-in for the Android Native plug-in's settings asset (AndroidNativeSettings): plain, it
// only keeps the value set.
public class AndroidNativeSettings
{
    public static AndroidNativeSettings Instance { get; } = new AndroidNativeSettings();

    public string base64EncodedPublicKey;
}
