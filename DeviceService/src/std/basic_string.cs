namespace std
{
    /// <summary>
    /// The native narrow string: the characters or their address at byte 0, the length at byte 16
    /// and the capacity at byte 20.
    /// </summary>
    [System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=24)]
    internal struct @string
    {
    }

    /// <summary>
    /// The native wide string, laid out like string.
    /// </summary>
    [System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=24)]
    internal struct wstring
    {
    }
}
