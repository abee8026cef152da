/*
 * Builds types at run time inside one in-memory dynamic assembly. It makes delegate types that
 * match a return type and a parameter list, cached by a signature key. It also makes one-off
 * wrapper objects that hold a DynamicMethod and a delegate Type and turn them into a bound
 * delegate when asked. The constructor must run first, because it creates the module that every
 * later DefineType call uses.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

internal sealed class DynamicTypeFactory
{
    private ModuleBuilder moduleBuilder;
    /// <summary>
    /// Maps a signature key (from DefGetKey, or an ownerName already set) to the delegate Type
    /// built for it. Keys are also used as type names, so the cache keeps each name from being
    /// defined twice in the module.
    /// </summary>
    private Hashtable delegateTypes;

    public Module AssemblyModule;

    public DynamicTypeFactory()
    {
        this.delegateTypes = new Hashtable();
        // A fresh GUID string names both the assembly and its module, so each factory instance
        // gets its own assembly.
        Guid ruid = Guid.NewGuid();
        string text1 = ruid.ToString();
        AssemblyName aname = new AssemblyName(text1);
        aname.Version = new Version(1, 0, 0, 0);
        Type[] sig = new Type[2]
        {
          typeof (AssemblyName),
          typeof (AssemblyBuilderAccess)
        };
        // The static AssemblyBuilder.DefineDynamicAssembly is tried first; where it does not
        // exist, the AppDomain instance method with the same signature is used instead. Passing
        // AppDomain.CurrentDomain as the target suits the instance method and is ignored for the
        // static one.
        MethodInfo method = typeof(AssemblyBuilder).GetMethod("DefineDynamicAssembly", sig);
        if (method == null)
            method = typeof(AppDomain).GetMethod("DefineDynamicAssembly", sig);
        // Run access makes the assembly executable in memory but not saveable.
        AssemblyBuilder assemblyBuilder = (AssemblyBuilder)method.Invoke((object)AppDomain.CurrentDomain, new object[2]
        {
          (object) aname,
          (object) AssemblyBuilderAccess.Run
        });
        this.moduleBuilder = assemblyBuilder.DefineDynamicModule(text1);
        this.AssemblyModule = this.moduleBuilder.Assembly.GetModules()[0];
    }

    internal Type GetOrCreateDelegateType(DynamicBody p, MethodEmitter m)
    {
        // The key is computed once and stored on the body, so later calls with the same body reuse
        // it; an ownerName that is already set is used as it is.
        if (p.ownerName == null)
            p.ownerName = DynamicTypeFactory.DefGetKey(m.ReturnType, m.ParameterTypes);
        Type typeDel = (Type)this.delegateTypes[(object)p.ownerName];
        if (typeDel != null)
            return typeDel;
        Type mpb = this.CreateTypeDelegate(p.ownerName, m.ReturnType, m.ParameterTypes);
        this.delegateTypes[(object)p.ownerName] = (object)mpb;
        return mpb;
    }

    internal object CreateDelegateWrapper(DynamicMethod mr, Type ms)
    {

      System.Guid ruid = Guid.NewGuid();
      string text1 = ruid.ToString();
      // Each wrapper type gets a GUID name. Its two private fields are named from characters 0–3
      // and 4–7 of that string and hold the DynamicMethod and the delegate Type.
      TypeBuilder typeBuilder = this.moduleBuilder.DefineType(text1, TypeAttributes.Sealed | TypeAttributes.Public | TypeAttributes.AutoClass, typeof(object));
      Type type1 = typeof(DynamicMethod);
      Type type2 = typeof(Type);
      string fName1 = text1.Substring(0, 4);
      FieldBuilder fieldBuilder1 = ((TypeBuilder)typeBuilder).DefineField(fName1, type1, FieldAttributes.Private);
      string fName2 = text1.Substring(4, 4);
      FieldBuilder fieldBuilder2 = ((TypeBuilder)typeBuilder).DefineField(fName2, type2, FieldAttributes.Private);
      ConstructorInfo constructor = typeof(object).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, (Binder)null, Type.EmptyTypes, (ParameterModifier[])null);
      // FamANDAssem | Family combine to Public access, which Activator.CreateInstance at the end
      // needs in order to find this (DynamicMethod, Type) constructor.
      ConstructorBuilder constructorBuilder = ((TypeBuilder)typeBuilder).DefineConstructor(MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig, CallingConventions.Standard, new Type[]{
          typeof (DynamicMethod),
          typeof (Type)});
      ILGenerator ilGenerator = constructorBuilder.GetILGenerator();
      ilGenerator.Emit(OpCodes.Ldarg_0);
      // Calls object's constructor, then stores argument 1 and argument 2 in the two fields.
      ilGenerator.Emit(OpCodes.Call, constructor);
      ilGenerator.Emit(OpCodes.Ldarg_0);
      ilGenerator.Emit(OpCodes.Ldarg_1);
      ilGenerator.Emit(OpCodes.Stfld, (FieldInfo)fieldBuilder1);
      ilGenerator.Emit(OpCodes.Ldarg_0);
      ilGenerator.Emit(OpCodes.Ldarg_2);
      ilGenerator.Emit(OpCodes.Stfld, (FieldInfo)fieldBuilder2);
      ilGenerator.Emit(OpCodes.Ret);

      // The method takes mr's name and one object argument, and returns
      // field1.CreateDelegate(field2, argument): a delegate of the stored type bound to the given
      // target.
      ilGenerator = ((TypeBuilder)typeBuilder).DefineMethod(mr.Name, MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig, typeof(Delegate), new Type[]{
          typeof (object)}).GetILGenerator();
      ilGenerator.Emit(OpCodes.Ldarg_0);
      ilGenerator.Emit(OpCodes.Ldfld, (FieldInfo)fieldBuilder1);
      ilGenerator.Emit(OpCodes.Ldarg_0);
      ilGenerator.Emit(OpCodes.Ldfld, (FieldInfo)fieldBuilder2);
      ilGenerator.Emit(OpCodes.Ldarg_1);
      MethodInfo DynamicMethodd = typeof(DynamicMethod).GetMethod("CreateDelegate", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, (Binder)null, new Type[2]
      {
                typeof (Type),
                typeof (object)
      }, (ParameterModifier[])null);
      ilGenerator.Emit(OpCodes.Callvirt, DynamicMethodd);
      ilGenerator.Emit(OpCodes.Ret);

      // Bakes the type and creates one instance holding mr and ms.
      return Activator.CreateInstance(typeBuilder.CreateType(), new object[2]
      {
        (object) mr,
        (object) ms
      });
    }

    private Type CreateTypeDelegate(string id, Type rt, Type[] pts)
    {
        // Shaped like a compiler-made delegate: it derives from MulticastDelegate and has an
        // (object, IntPtr) constructor and a virtual Invoke with the given signature. CodeTypeMask
        // marks both as runtime-implemented, so no IL bodies are emitted; VtableLayoutMask equals
        // NewSlot.
        TypeBuilder typeBuilder = this.moduleBuilder.DefineType(id, TypeAttributes.Sealed | TypeAttributes.Public | TypeAttributes.AutoClass, typeof(MulticastDelegate));
        ((TypeBuilder)typeBuilder).DefineConstructor(MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.RTSpecialName, CallingConventions.Standard, new Type[]{
            typeof (object),
            typeof (IntPtr)}).SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
        ((TypeBuilder)typeBuilder).DefineMethod("Invoke", MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.VtableLayoutMask, rt, pts).SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
        return ((TypeBuilder)typeBuilder).CreateType();
    }

    private static string DefGetKey(Type rt, Type[] pts)
    {
        // For example, a System.Int32 return type with no parameters gives "System.Int32@", and a
        // null return type gives "@".
        if (pts.Length == 0)
            return rt != (Type)null ? rt.FullName + "@" : "@";
        StringBuilder stringBuilder = new StringBuilder();
        if (rt != (Type)null)
            stringBuilder.Append(rt.FullName);
        stringBuilder.Append("@");
        Type[] typeArray = pts;
        for (int index = 0; index < typeArray.Length; ++index)
        {
            Type type = typeArray[index];
            stringBuilder.Append(type.FullName);
        }
        return stringBuilder.ToString();
    }
}
