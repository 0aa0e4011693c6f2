/// <summary>
/// The Android store the build is made for (AppController's inspector field subPlatform).
/// </summary>
public enum AndroidSubPlatform
{
    GooglePlay,
    SamsungGalaxyApps,
    Amazon,
    AmazonUnderground
}
