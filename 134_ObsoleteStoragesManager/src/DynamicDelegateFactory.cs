/*
 * Emits types at run time into one private in-memory assembly that the constructor creates.
 * GetOrCreateDelegateType builds a delegate type for a return type and parameter list and caches
 * it by a signature string, so each distinct signature is emitted once. CreateBoundDelegate wraps
 * a DynamicMethod and a delegate type in a new emitted object whose single method turns a target
 * object into a delegate bound to that target. Both paths share the one module builder.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Runtime.InteropServices;

internal sealed class DynamicDelegateFactory
{
    private ModuleBuilder moduleBuilder;
    /// <summary>
    /// Maps signature strings from BuildSignatureName to delegate types already emitted, so a
    /// repeated signature reuses its type.
    /// </summary>
    private Hashtable delegateTypes;
    public Module DynamicModule;

    public DynamicDelegateFactory()
    {
        delegateTypes = new Hashtable();
        AssemblyBuilder assemblyBuilder;
        {
            // A fresh GUID keeps the assembly name unique per factory, and the module reuses it as
            // its name.
            string name = Guid.NewGuid().ToString();
            AssemblyName assemblyName = new AssemblyName(name);
            assemblyName.Version = new Version(1, 0, 0, 0);
            Type[] defineParameters = new Type[] { typeof(AssemblyName), typeof(AssemblyBuilderAccess) };
            // The static AssemblyBuilder.DefineDynamicAssembly is tried first, with AppDomain's
            // instance method as the fallback; passing AppDomain.CurrentDomain as the target suits
            // both, since a static call ignores it.
            MethodInfo defineAssembly = typeof(AssemblyBuilder).GetMethod("DefineDynamicAssembly", defineParameters);
            if (defineAssembly == null)
                defineAssembly = typeof(AppDomain).GetMethod("DefineDynamicAssembly", defineParameters);
            // Run access keeps the assembly in memory only; it can't be saved.
            assemblyBuilder = (AssemblyBuilder)defineAssembly.Invoke(AppDomain.CurrentDomain, new object[] { assemblyName, AssemblyBuilderAccess.Run });
            this.moduleBuilder = assemblyBuilder.DefineDynamicModule(name);
        }
        Module[] modules = this.moduleBuilder.Assembly.GetModules();
        // An assembly from DefineDynamicAssembly holds just the module defined above, so index 0
        // is that module.
        this.DynamicModule = modules[0];
    }

    internal Type GetOrCreateDelegateType(DelegateKey key, SignatureInfo signature)
    {
        {
            // The key's name is filled in on first use and then serves as the cache key on later
            // calls.
            if (key.hw == null)
                key.hw = BuildSignatureName(signature.wo, signature.wp);
        }
        Type delegateType = (Type)delegateTypes[key.hw];
        if (delegateType != null)
            return delegateType;
        delegateType = DefineDelegateType(key.hw, signature.wo, signature.wp);
        delegateTypes[key.hw] = delegateType;
        return delegateType;
    }

    internal object CreateBoundDelegate(DynamicMethod method, Type delegateType)
    {
        {
            string typeName = Guid.NewGuid().ToString();
            // Each call defines a new type under a new GUID name, so repeated calls never clash on
            // a type name.
            TypeBuilder typeBuilder = this.moduleBuilder.DefineType(typeName, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass, typeof(object));
            {
                Type methodFieldType = typeof(DynamicMethod);
                {
                    Type typeFieldType = typeof(Type);
                    // The field names are the first and second four characters of the GUID, which
                    // are distinct parts of its opening hex group.
                    FieldBuilder methodField = typeBuilder.DefineField(typeName.Substring(0, 4), methodFieldType, FieldAttributes.Private);
                    FieldBuilder typeField = typeBuilder.DefineField(typeName.Substring(4, 4), typeFieldType, FieldAttributes.Private);
                    {
                        ConstructorBuilder constructorBuilder = typeBuilder.DefineConstructor(MethodAttributes.Public | MethodAttributes.HideBySig, CallingConventions.Standard, new Type[] { typeof(DynamicMethod), typeof(Type) });
                        ConstructorInfo baseConstructor = typeof(object).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new Type[0], null);
                        {
                            ILGenerator constructorIL = constructorBuilder.GetILGenerator();
                            {
                                constructorIL.Emit(OpCodes.Ldarg_0);
                                // Runs object's constructor on the new instance before the two
                                // arguments are stored in the fields.
                                constructorIL.Emit(OpCodes.Call, baseConstructor);
                                constructorIL.Emit(OpCodes.Ldarg_0);
                                constructorIL.Emit(OpCodes.Ldarg_1);
                                constructorIL.Emit(OpCodes.Stfld, methodField);
                                constructorIL.Emit(OpCodes.Ldarg_0);
                                constructorIL.Emit(OpCodes.Ldarg_2);
                                constructorIL.Emit(OpCodes.Stfld, typeField);
                                constructorIL.Emit(OpCodes.Ret);
                            }
                        }
                    }
                    // The emitted method has the DynamicMethod's name, takes one object and
                    // returns Delegate.
                    ILGenerator methodIL = typeBuilder.DefineMethod(method.Name, MethodAttributes.Public | MethodAttributes.HideBySig, typeof(Delegate), new Type[]{typeof(object)}).GetILGenerator();
                    {
                        MethodInfo createDelegate = typeof(DynamicMethod).GetMethod("CreateDelegate", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new Type[]{typeof(Type), typeof(object)}, null);
                        {
                            methodIL.Emit(OpCodes.Ldarg_0);
                            methodIL.Emit(OpCodes.Ldfld, methodField);
                            methodIL.Emit(OpCodes.Ldarg_0);
                            methodIL.Emit(OpCodes.Ldfld, typeField);
                            methodIL.Emit(OpCodes.Ldarg_1);
                            // Equivalent to method.CreateDelegate(delegateType, target), binding
                            // the stored method to the argument as the delegate's first parameter.
                            methodIL.Emit(OpCodes.Callvirt, createDelegate);
                            methodIL.Emit(OpCodes.Ret);
                        }
                    }
                }
            }
            // The emitted type is unknown at compile time, so callers get it as object and have to
            // invoke its method through reflection.
            return Activator.CreateInstance(typeBuilder.CreateType(), new object[] { method, delegateType });
        }
    }

    private Type DefineDelegateType(string name, Type returnType, Type[] parameterTypes)
    {
        TypeBuilder typeBuilder = this.moduleBuilder.DefineType(name, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass, typeof(MulticastDelegate));
        {
            // CodeTypeMask equals the Runtime implementation flag, so the runtime supplies the
            // constructor and Invoke bodies, as every delegate type needs.
            typeBuilder.DefineConstructor(MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.RTSpecialName, CallingConventions.Standard, new Type[] { typeof(object), typeof(IntPtr) }).SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
            typeBuilder.DefineMethod(
                "Invoke", 
                MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.VtableLayoutMask | MethodAttributes.Virtual,
                returnType, 
                parameterTypes).SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
            return typeBuilder.CreateType();
        }
    }

    private static string BuildSignatureName(Type returnType, Type[] parameterTypes)
    {
        if (parameterTypes.Length == 0)
            return (returnType != null) ? returnType.FullName + "@" : "@";
        StringBuilder builder = new StringBuilder();
        if (returnType != null)
            builder.Append(returnType.FullName);
        builder.Append("@");
        Type[] types = parameterTypes;
        for (int index = 0; index < types.Length; index++)
        {
            Type parameterType = types[index];
            builder.Append(parameterType.FullName);
        }
        return builder.ToString();
    }
}
