/// <summary>
/// Holds one global static flag that starts false and can be read or written from anywhere.
/// </summary>
public static class NeedRebuilWalls

{

    public static bool bNeedRebuilWalls = new bool();



}
