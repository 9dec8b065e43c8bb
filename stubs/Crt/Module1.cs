// Stand-in for the C++ runtime's exception_ptr helpers; compiled into DeviceService, since
// std.exception_ptr is internal there.
internal static class Module1
{
    internal static unsafe void __ExceptionPtrCopy(std.exception_ptr* destination, std.exception_ptr* source)
    {
        *(long*)destination = *(long*)source;
    }

    internal static unsafe void __ExceptionPtrDestroy(std.exception_ptr* pointer)
    {
        *(long*)pointer = 0;
    }
}
