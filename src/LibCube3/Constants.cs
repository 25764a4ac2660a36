namespace LibCube3
{
    /// <summary>
    /// The boolean results of the native library's calls.
    /// </summary>
    public static class Constants
    {
        public const IOBool False = IOBool.iofalse;
        public const IOBool True = IOBool.iotrue;
    }
}
