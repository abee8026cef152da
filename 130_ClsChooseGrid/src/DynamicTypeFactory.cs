/*
 * Builds delegate types and small wrapper classes at runtime inside one in-memory dynamic assembly
 * that lives as long as the factory. The constructor creates that assembly and its module once.
 * GetOrCreateDelegateType turns a return type and parameter types into a signature string, then
 * reuses the cached delegate type for it or emits a new MulticastDelegate subclass.
 * CreateDelegateWrapper emits a fresh class that stores a DynamicMethod and a delegate type and
 * exposes a method calling CreateDelegate with a target object.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

internal sealed class DynamicTypeFactory
{
    private ModuleBuilder mb;

    /// <summary>
    /// Maps signature strings to emitted delegate types, so each signature is emitted once per
    /// factory; defining the same type name twice in the module would fail.
    /// </summary>
    private readonly System.Collections.Hashtable delegateTypeHash;

    public Module CreatedModule;

    public DynamicTypeFactory()
    {
        delegateTypeHash = new System.Collections.Hashtable();
        CreateTypeBuilder();
    }

    private void CreateTypeBuilder()
    {
        var assemblyName = Guid.NewGuid().ToString();
        var name = new AssemblyName(assemblyName) { Version = new Version(1, 0, 0, 0) };
        Type[] parameterTypes =
        {
            typeof(AssemblyName),
            typeof(AssemblyBuilderAccess)
        };
        // The method is looked up on AssemblyBuilder first and on AppDomain only when that returns
        // null; the current AppDomain is passed as the target, which a static method ignores.
        var method = typeof(AssemblyBuilder).GetMethod("DefineDynamicAssembly", parameterTypes);
        if (method == null)
        {
            method = typeof(AppDomain).GetMethod("DefineDynamicAssembly", parameterTypes);
        }

        var assemblyBuilder = (AssemblyBuilder)method.Invoke(AppDomain.CurrentDomain, new object[]
        {
            name,
            AssemblyBuilderAccess.Run
        });
        mb = assemblyBuilder.DefineDynamicModule(assemblyName);
        var assemblies = mb.Assembly.GetModules();
        // CreatedModule exposes the first module of the dynamic assembly.
        CreatedModule = assemblies[0];
    }

    internal Type GetOrCreateDelegateType(DelegateSignatureKey methodDecl, DelegateSignature methodArgs)
    {
        // The built string is written back onto methodDecl so later calls with it can skip
        // rebuilding.
        if (methodDecl.signatureString == null)
        {
            methodDecl.signatureString = CreateSignatureString(methodArgs.returnType, methodArgs.parameterTypes);
        }

        var type = (Type)delegateTypeHash[methodDecl.signatureString];
        if (type != null)
        {
            return type;
        }

        // The signature string also becomes the delegate type's name in the module.
        type = CreateDelegateSkeleton(methodDecl.signatureString, methodArgs.returnType, methodArgs.parameterTypes);
        delegateTypeHash[methodDecl.signatureString] = type;
        return type;
    }

    internal object CreateDelegateWrapper(DynamicMethod dynamicMethod, Type delegateType)
    {
        var methodAttributes = MethodAttributes.Public | MethodAttributes.HideBySig;
        // A new GUID names the wrapper type on every call, so even repeated calls for one
        // DynamicMethod emit new types; its first four and next four characters name the two
        // private fields.
        var guid = Guid.NewGuid();
        var text = guid.ToString();
        var typeBuilder = mb.DefineType(text, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass,
            typeof(object));
        var type = typeof(DynamicMethod);
        var type2 = typeof(Type);
        var fieldBuilder = typeBuilder.DefineField(text.Substring(0, 4), type, FieldAttributes.Private);
        var fieldBuilder2 = typeBuilder.DefineField(text.Substring(4, 4), type2, FieldAttributes.Private);
        var constructorBuilder = typeBuilder.DefineConstructor(
            MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig, CallingConventions.Standard,
            new[]
            {
                typeof(DynamicMethod),
                typeof(Type)
            });
        var constructor = typeof(object).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
            new Type[0], null);
        var iLGenerator = constructorBuilder.GetILGenerator();
        // Constructor body: run object's constructor on this, then store argument 1 (the
        // DynamicMethod) and argument 2 (the Type) in the two fields.
        iLGenerator.Emit(OpCodes.Ldarg_0);
        iLGenerator.Emit(OpCodes.Call, constructor);
        iLGenerator.Emit(OpCodes.Ldarg_0);
        iLGenerator.Emit(OpCodes.Ldarg_1);
        iLGenerator.Emit(OpCodes.Stfld, fieldBuilder);
        iLGenerator.Emit(OpCodes.Ldarg_0);
        iLGenerator.Emit(OpCodes.Ldarg_2);
        iLGenerator.Emit(OpCodes.Stfld, fieldBuilder2);
        iLGenerator.Emit(OpCodes.Ret);
        // The emitted method is named after the DynamicMethod, returns Delegate and takes one
        // object, the delegate target.
        var methodBuilder = typeBuilder.DefineMethod(dynamicMethod.Name, methodAttributes, typeof(Delegate), new[]
        {
            typeof(object)
        });
        iLGenerator = methodBuilder.GetILGenerator();
        var method = typeof(DynamicMethod).GetMethod("CreateDelegate", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
            null, new[]
            {
                typeof(Type),
                typeof(object)
            }, null);
        // Pushes the stored DynamicMethod, the stored delegate type and the target, calls
        // CreateDelegate(Type, object) and returns its result.
        iLGenerator.Emit(OpCodes.Ldarg_0);
        iLGenerator.Emit(OpCodes.Ldfld, fieldBuilder);
        iLGenerator.Emit(OpCodes.Ldarg_0);
        iLGenerator.Emit(OpCodes.Ldfld, fieldBuilder2);
        iLGenerator.Emit(OpCodes.Ldarg_1);
        iLGenerator.Emit(OpCodes.Callvirt, method);
        iLGenerator.Emit(OpCodes.Ret);
        // FamANDAssem (2) combined with Family (4) gives 6, which is Public in the access mask, so
        // Activator.CreateInstance finds the constructor.
        return Activator.CreateInstance(typeBuilder.CreateType(), dynamicMethod, delegateType);
    }

    private Type CreateDelegateSkeleton(string typeName, Type returnType, Type[] parameterTypes)
    {
        var multicastDelegate = typeof(MulticastDelegate);
        var typeBuilder = mb.DefineType(typeName, TypeAttributes.Public | TypeAttributes.Sealed | TypeAttributes.AutoClass, multicastDelegate);
        var constructorBuilder = typeBuilder.DefineConstructor(
            MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.RTSpecialName,
            CallingConventions.Standard, new[]
            {
                typeof(object),
                typeof(IntPtr)
            });
        // CodeTypeMask has the value 3, the same as Runtime, so the runtime supplies the bodies of
        // the constructor and Invoke, as delegate types require.
        constructorBuilder.SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
        var methodBuilder = typeBuilder.DefineMethod("Invoke", MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot, returnType, parameterTypes);
        methodBuilder.SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
        return typeBuilder.CreateType();
    }

    private static string CreateSignatureString(Type returnType, Type[] parameterTypes)
    {
        // Examples: an int return with no parameters gives "System.Int32@"; a null return with
        // string and int parameters gives "@System.StringSystem.Int32", with no separator between
        // parameter names.
        if (parameterTypes.Length == 0)
        {
            if (returnType != null)
            {
                return returnType.FullName + "@";
            }

            return "@";
        }

        var stringBuilder = new StringBuilder();
        // A null return type appends nothing, matching the bare "@" case above.
        stringBuilder.Append(returnType != null ? returnType.FullName : null);
        stringBuilder.Append("@");
        var parameterTypes2 = parameterTypes;
        for (var num = 0; num < parameterTypes2.Length; num++)
        {
            var type = parameterTypes2[num];
            stringBuilder.Append(type.FullName);
        }

        return stringBuilder.ToString();
    }
}
