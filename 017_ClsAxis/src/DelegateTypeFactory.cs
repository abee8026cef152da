/*
 * Builds delegate types and closure-binding helpers at run time inside one in-memory dynamic
 * assembly that the constructor creates. GetOrCreateDelegateType turns a return type and parameter
 * types into a string key. It emits a runtime-implemented delegate type named by that key through
 * EmitILForMethodCaller and caches it in a Hashtable, so each signature is emitted once per
 * factory. CreateClosureBinder emits a fresh type on every call. Its instance holds a
 * DynamicMethod and a delegate type, and its single method turns any target object into a delegate
 * bound to that target. All emitted types share the module held in m_module.
 */
using System;
using System.Reflection;

using System.Reflection.Emit;
using System.Collections;

internal sealed class DelegateTypeFactory
{
    /// <summary>
    /// Module in which every emitted type is defined; type names in it must stay unique, so
    /// delegate types are named by their signature key and binder types by a new GUID.
    /// </summary>
    private ModuleBuilder m_module;
    /// <summary>
    /// Maps signature key strings to emitted delegate Type objects; only GetOrCreateDelegateType
    /// reads or fills it.
    /// </summary>
    private Hashtable dynMethodCache;
    /// <summary>
    /// First module of the dynamic assembly, exposed so callers can reach the module holding the
    /// emitted types.
    /// </summary>
    public Module generatedModule;

    /// <summary>
    /// Constructor.
    /// </summary>
    public DelegateTypeFactory()
    {
        dynMethodCache=new Hashtable();

        // Set up the dynamic assembly and module
        Guid assemblyId=Guid.NewGuid();
        String moduleName=assemblyId.ToString();
        AssemblyName an;
        an=new AssemblyName(moduleName);
        an.Version=new Version(1,0,0,0); 
        Type[] parameters1=new Type[2]{typeof(AssemblyName), 
                                          typeof(AssemblyBuilderAccess)};
        MethodInfo DefineDynamicAssemblyMethod= null;

        // Prefer AssemblyBuilder; fall back to the AppDomain when it is not available
        DefineDynamicAssemblyMethod = typeof(AssemblyBuilder).GetMethod("DefineDynamicAssembly", parameters1);
        if(DefineDynamicAssemblyMethod==null)
            DefineDynamicAssemblyMethod = typeof(AppDomain).GetMethod("DefineDynamicAssembly", parameters1);
        
        // When the static AssemblyBuilder overload is found, the AppDomain passed to Invoke is
        // ignored; with the AppDomain fallback it is the instance the method runs on.
        // AssemblyBuilderAccess.Run keeps the assembly in memory only.
        AssemblyBuilder assemblyBuilder=(AssemblyBuilder)DefineDynamicAssemblyMethod.Invoke(
            AppDomain.CurrentDomain,new object[2]{an,AssemblyBuilderAccess.Run}
        );            

        m_module=assemblyBuilder.DefineDynamicModule(moduleName);
        Module[] modules=m_module.Assembly.GetModules();
        generatedModule=modules[0];
    }
    
    /// <summary>
    /// Returns the delegate type for a signature, creating and caching it when needed.
    /// </summary>
    /// <param name="key">Key that holds the cached type name of the signature.</param>
    /// <param name="signature">Return type and parameter types of the delegate.</param>
    /// <returns></returns>
    internal Type GetOrCreateDelegateType(DelegateSignatureKey key,DelegateSignature signature)
    {
        // The key string is computed once and stored on the key object, so later calls with the
        // same key object skip building it.
        if(key.CacheKey==null)
            key.CacheKey=BuildCacheKey(signature.ReturnType,signature.ParameterTypes);

        // A missing entry reads as null from the Hashtable and triggers emission; because the
        // emitted type is named by the key, the cache also keeps the same type name from being
        // defined twice.
        Type dynMethodType=(Type)dynMethodCache[key.CacheKey];
        if(dynMethodType==null)
        {
            dynMethodType=EmitILForMethodCaller(key.CacheKey,signature.ReturnType,signature.ParameterTypes);
            dynMethodCache[key.CacheKey]=dynMethodType;
        }
        return dynMethodType;
    }
    /// <summary>
    /// Emits a helper type that binds a dynamic method to a target object.
    /// </summary>
    /// <returns>Helper instance.</returns>
    internal object CreateClosureBinder(DynamicMethod method,Type MethodCallerType)
    {
        Guid taskId=Guid.NewGuid();
        String dynTypeName=taskId.ToString();
        
        // A new GUID name per call means every call emits and loads a new type, unlike the cached
        // delegate types.
        TypeBuilder DynType=m_module.DefineType(
            dynTypeName,
            TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass,
            typeof(System.Object)
        );
        // Field names are taken from the first and second four-character slices of the GUID
        // string.
        FieldBuilder DM = DynType.DefineField(dynTypeName.Substring(0, 4), typeof(DynamicMethod), FieldAttributes.Private);
        FieldBuilder MD = DynType.DefineField(dynTypeName.Substring(4, 4), typeof(Type), FieldAttributes.Private);
        // Family combined with FamANDAssem gives the same value as Public, so this constructor is
        // public and Activator.CreateInstance at the end can call it.
        ConstructorBuilder ConstructorBuilderObj = DynType.DefineConstructor(
            MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig, CallingConventions.Standard, new Type[2] { typeof(DynamicMethod), typeof(Type) }
        );
        ConstructorInfo ObjConstructor=typeof(object).GetConstructor(
            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, 
            null,
            new Type[]{},
            null
        );

        ILGenerator ILGen = ConstructorBuilderObj.GetILGenerator();
        // The constructor first runs object's parameterless constructor, then stores argument 1,
        // the DynamicMethod, and argument 2, the delegate type, into the two fields.
        ILGen.Emit(OpCodes.Ldarg_0);
        ILGen.Emit(OpCodes.Call, ObjConstructor);

        ILGen.Emit(OpCodes.Ldarg_0);
        ILGen.Emit(OpCodes.Ldarg_1);
        ILGen.Emit(OpCodes.Stfld, DM);

        ILGen.Emit(OpCodes.Ldarg_0);
        ILGen.Emit(OpCodes.Ldarg_2);
        ILGen.Emit(OpCodes.Stfld, MD);

        ILGen.Emit(OpCodes.Ret);

        // Create an IL stub that calls CreateDelegate() on the stored method.
        MethodInfo CreateDelegateMethod = typeof(DynamicMethod).GetMethod(
                    "CreateDelegate", 
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[2] {typeof(Type), typeof(object)}, null);

        // The generated method takes a target object and returns
        // storedMethod.CreateDelegate(storedType, target), so the delegate's first parameter is
        // bound to that target.
        MethodBuilder invokeMethod = DynType.DefineMethod(method.Name,
                                                        MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig,
                                                        typeof(System.Delegate),
                                                        new Type[]{typeof(object)});
        ILGen = invokeMethod.GetILGenerator();

        ILGen.Emit(OpCodes.Ldarg_0);
        ILGen.Emit(OpCodes.Ldfld, DM);

        ILGen.Emit(OpCodes.Ldarg_0);
        ILGen.Emit(OpCodes.Ldfld, MD);

        ILGen.Emit(OpCodes.Ldarg_1);
        ILGen.Emit(OpCodes.Callvirt, CreateDelegateMethod);
        ILGen.Emit(OpCodes.Ret);

        Type type= DynType.CreateType();
        // Arguments must follow the constructor's parameter order: the DynamicMethod first, then
        // the delegate type.
        return Activator.CreateInstance(type, new object[] { method, MethodCallerType });

    }

    private Type EmitILForMethodCaller(string name, Type obj, Type[] methodDelegateTypes)
    {
        TypeBuilder dynType = m_module.DefineType(
            name,
            TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass,
            typeof(System.MulticastDelegate)
        );
        // A delegate type needs a constructor taking the target object and a method pointer, plus
        // an Invoke method; both are declared without IL bodies.
        ConstructorBuilder cb = dynType.DefineConstructor(
            MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig | MethodAttributes.RTSpecialName,
            CallingConventions.Standard,
            new Type[]{typeof(object),typeof(IntPtr)}
        );
        // CodeTypeMask has the same value as Runtime, which marks the body as supplied by the
        // runtime, as delegate members require.
        cb.SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
        // Invoke carries exactly the requested signature; a null return type gives a void Invoke.
        MethodBuilder mb = dynType.DefineMethod(
                   "Invoke",
                   MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.HideBySig | MethodAttributes.NewSlot | MethodAttributes.Virtual,
                   obj,
                   methodDelegateTypes
                   );
        mb.SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
        return dynType.CreateType();
    }

    private static string BuildCacheKey(Type returnType,Type[] parameterTypes)
    {
        // A null return type is allowed and contributes nothing before the "@".
        if(parameterTypes.Length==0)
        {
            if(returnType==null)
                return "@";
            return returnType.FullName+"@";
        }

        System.Text.StringBuilder sb=new System.Text.StringBuilder();
        if(returnType!=null)
            sb.Append(returnType.FullName);
        sb.Append("@");
        // Parameter type names are joined with no separator between them.
        foreach(Type parameterType in parameterTypes)
        {
            sb.Append(parameterType.FullName);
        }
        return sb.ToString();
    }
}
