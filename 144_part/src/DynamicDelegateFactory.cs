/// <summary>
/// Creates a run-only dynamic assembly on construction and emits into it delegate types for given
/// signatures and small invoker classes that bind a DynamicMethod to a delegate type.
/// GetDelegateType turns a return type and parameter types into a string key and stores it on the
/// spec. It then reuses a cached type or defines a new MulticastDelegate subclass named by that
/// key. CreateInvoker emits a class that holds a DynamicMethod and a Type, with one method that
/// calls CreateDelegate on them for a given target object.
/// </summary>
internal sealed class DynamicDelegateFactory
{
    public DynamicDelegateFactory()
    {
        this.delegateTypeCache = new System.Collections.Hashtable();
        System.Guid guid = System.Guid.NewGuid();
        string name = guid.ToString();
        System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(name);
        assemblyName.Version = new System.Version(1, 0, 0, 0);
        System.Type[] defineParameterTypes = new System.Type[]
        {
            typeof(System.Reflection.AssemblyName),
            typeof(System.Reflection.Emit.AssemblyBuilderAccess)
        };
        // Looks up the static DefineDynamicAssembly(AssemblyName, AssemblyBuilderAccess) on
        // AssemblyBuilder by reflection; if that overload is not found, the AppDomain instance
        // method with the same parameters is used instead.
        System.Reflection.MethodInfo methodInfo = typeof(System.Reflection.Emit.AssemblyBuilder).GetMethod("DefineDynamicAssembly", defineParameterTypes);
        if (methodInfo == null)
        {
            methodInfo = typeof(System.AppDomain).GetMethod("DefineDynamicAssembly", defineParameterTypes);
        }
        // For the static AssemblyBuilder method, Invoke ignores the target; for the AppDomain
        // method, the target is the current domain. Run access keeps the assembly in memory only,
        // so it cannot be saved.
        System.Reflection.Emit.AssemblyBuilder assemblyBuilder = (System.Reflection.Emit.AssemblyBuilder)methodInfo.Invoke(System.AppDomain.CurrentDomain, new object[]
        {
            assemblyName,
            System.Reflection.Emit.AssemblyBuilderAccess.Run
        });
        // The module reuses the assembly's GUID string as its name, and every type this factory
        // builds later goes into it.
        this.moduleBuilder = assemblyBuilder.DefineDynamicModule(name);
        this.MainModule = this.moduleBuilder.Assembly.GetModules()[0];
    }

    internal System.Type GetDelegateType(DelegateSpec spec, SignatureInfo signature)
    {
        // The key is built once and kept on the spec, so later calls with the same spec reuse that
        // key even if a different signature is passed.
        if (spec.de == null)
        {
            spec.de = BuildSignatureKey(signature.rx, signature.ry);
        }
        // The Hashtable indexer returns null for a missing key, which is what marks a cache miss
        // here.
        System.Type type = (System.Type)this.delegateTypeCache[spec.de];
        if (type != null)
        {
            return type;
        }
        // The key doubles as the type name, so through this cache each key is defined in the
        // module only once.
        type = DefineDelegateType(spec.de, signature.rx, signature.ry);
        this.delegateTypeCache[spec.de] = type;
        return type;
    }

    internal object CreateInvoker(System.Reflection.Emit.DynamicMethod dm, System.Type t)
    {
        // The GUID string gives the class a unique name, and its first eight characters, split
        // four and four, name the two fields.
        string text = System.Guid.NewGuid().ToString();
        System.Reflection.Emit.TypeBuilder typeBuilder = this.moduleBuilder.DefineType(text, System.Reflection.TypeAttributes.Sealed | System.Reflection.TypeAttributes.Public | System.Reflection.TypeAttributes.AutoClass);
        System.Reflection.Emit.FieldBuilder field = typeBuilder.DefineField(text.Substring(0, 4), typeof(System.Reflection.Emit.DynamicMethod), System.Reflection.FieldAttributes.Private);
        System.Reflection.Emit.FieldBuilder field2 = typeBuilder.DefineField(text.Substring(4, 4), typeof(System.Type), System.Reflection.FieldAttributes.Private);
        System.Reflection.Emit.ConstructorBuilder constructorBuilder = typeBuilder.DefineConstructor(System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig, System.Reflection.CallingConventions.Standard, new System.Type[]
        {
            typeof(System.Reflection.Emit.DynamicMethod),
            typeof(System.Type)
        });
        // The parameterless object constructor, which the emitted constructor calls before storing
        // its fields.
        System.Reflection.ConstructorInfo constructor = typeof(object).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new System.Type[0], null);
        System.Reflection.Emit.ILGenerator ilgenerator = constructorBuilder.GetILGenerator();
        // Constructor body: call the base object constructor on this, then store argument 1 (the
        // DynamicMethod) and argument 2 (the Type) into the two private fields.
        ilgenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        ilgenerator.Emit(System.Reflection.Emit.OpCodes.Call, constructor);
        ilgenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        ilgenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
        ilgenerator.Emit(System.Reflection.Emit.OpCodes.Stfld, field);
        ilgenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        ilgenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_2);
        ilgenerator.Emit(System.Reflection.Emit.OpCodes.Stfld, field2);
        ilgenerator.Emit(System.Reflection.Emit.OpCodes.Ret);
        System.Reflection.Emit.TypeBuilder typeBuilder2 = typeBuilder;
        string name = dm.Name;
        System.Reflection.MethodAttributes attributes = System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig;
        System.Type returnType = typeof(System.Delegate);
        System.Type[] parameterTypes = new System.Type[]
        {
            typeof(object)
        };
        // Instance method named after the DynamicMethod, taking one object and returning Delegate.
        System.Reflection.Emit.ILGenerator ilgenerator2 = typeBuilder2.DefineMethod(name, attributes, returnType, parameterTypes).GetILGenerator();
        // The CreateDelegate(Type, object) overload binds the dynamic method to a target object
        // that becomes its first argument.
        System.Reflection.MethodInfo method = typeof(System.Reflection.Emit.DynamicMethod).GetMethod("CreateDelegate", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new System.Type[]
        {
            typeof(System.Type),
            typeof(object)
        }, null);
        // Method body: push the stored DynamicMethod as the receiver, then the stored Type and the
        // incoming object, call CreateDelegate and return its delegate.
        ilgenerator2.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        ilgenerator2.Emit(System.Reflection.Emit.OpCodes.Ldfld, field);
        ilgenerator2.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        ilgenerator2.Emit(System.Reflection.Emit.OpCodes.Ldfld, field2);
        ilgenerator2.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
        ilgenerator2.Emit(System.Reflection.Emit.OpCodes.Callvirt, method);
        ilgenerator2.Emit(System.Reflection.Emit.OpCodes.Ret);
        // CreateType finalizes the class, and the instance is built with dm and t, so its
        // generated method yields delegates of type t bound to whatever target is passed.
        return System.Activator.CreateInstance(typeBuilder.CreateType(), new object[]
        {
            dm,
            t
        });
    }

    private System.Type DefineDelegateType(string typeName, System.Type returnType, System.Type[] parameterTypes)
    {
        // A delegate type must derive from MulticastDelegate and have a constructor taking
        // (object, IntPtr) and an Invoke method. Both are marked Runtime, so the runtime supplies
        // their bodies and no IL is emitted.
        System.Reflection.Emit.TypeBuilder typeBuilder = this.moduleBuilder.DefineType(typeName, System.Reflection.TypeAttributes.Sealed | System.Reflection.TypeAttributes.Public | System.Reflection.TypeAttributes.AutoClass, typeof(System.MulticastDelegate));
        typeBuilder.DefineConstructor(System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.HideBySig | System.Reflection.MethodAttributes.RTSpecialName, System.Reflection.CallingConventions.Standard, new System.Type[]
        {
            typeof(object),
            typeof(System.IntPtr)
        }).SetImplementationFlags(System.Reflection.MethodImplAttributes.Runtime);
        typeBuilder.DefineMethod("Invoke", System.Reflection.MethodAttributes.Public | System.Reflection.MethodAttributes.NewSlot | System.Reflection.MethodAttributes.Virtual | System.Reflection.MethodAttributes.HideBySig, returnType, parameterTypes).SetImplementationFlags(System.Reflection.MethodImplAttributes.Runtime);
        return typeBuilder.CreateType();
    }

    private static string BuildSignatureKey(System.Type returnType, System.Type[] parameterTypes)
    {
        // With no parameters, a null return type gives "@" and any other return type gives its
        // full name followed by "@".
        if (parameterTypes.Length == 0)
        {
            return ((returnType == null) ? "@" : (returnType.FullName + "@"));
        }
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append(returnType.FullName);
        stringBuilder.Append("@");
        System.Type[] array = parameterTypes;
        for (int i = 0; i < array.Length; i++)
        {
            System.Type type = array[i];
            stringBuilder.Append(type.FullName);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Set once in the constructor; receives every delegate and invoker type this factory emits.
    /// </summary>
    private System.Reflection.Emit.ModuleBuilder moduleBuilder;

    /// <summary>
    /// Maps signature keys to delegate types already built, filled only by GetDelegateType.
    /// </summary>
    private System.Collections.Hashtable delegateTypeCache;

    /// <summary>
    /// First module of the dynamic assembly, exposed for callers.
    /// </summary>
    public System.Reflection.Module MainModule;
}
