/// <summary>
/// Encodes every request field and decodes every reply body of the game server (MyAES128).
/// </summary>
public static class WGD
{
    const string KEY = "dm2016wgdmyaes16";

    public static string MBEMD5(string str)
    {
        return MyAES128.Encrypt(str, KEY);
    }

    public static string MBDMD5(string str)
    {
        return MyAES128.Decrypt(str, KEY);
    }
}
