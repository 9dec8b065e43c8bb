/*
 * An 8-byte native exception_ptr with no managed fields; copying and destroying it are handed to
 * native routines on Module1.
 */
namespace std
{
    [System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)]
    internal struct exception_ptr
    {
        [System.Runtime.CompilerServices.SpecialName]
        public static unsafe void __copyctor(exception_ptr* A_0, exception_ptr* A_1)
        {
            Module1.__ExceptionPtrCopy(A_0, A_1);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static unsafe void __dtor(exception_ptr* A_0)
        {
            Module1.__ExceptionPtrDestroy(A_0);
        }
    }
}
