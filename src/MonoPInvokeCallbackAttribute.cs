using System;


#if ENABLE_IL2CPP
/// <summary>
/// Attribute that should be applied to static functions that are going to be referenced when calling from native to managed code with IL2CPP scripting backend.
/// This attribute will make sure that il2cpp "compiles" code for the specified function before trying to look for it in the "il2cpp_codegen_registration".
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="type">Function type signature.</param>
    public MonoPInvokeCallbackAttribute( Type type )
    {

    }
}
#endif
