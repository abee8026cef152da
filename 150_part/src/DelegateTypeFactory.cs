/*
 * Generates delegate types and closure helper types at run time inside one dynamic assembly and
 * module that the constructor creates. GetDelegateType builds a text key from a return type and
 * parameter types, and keeps each generated delegate type in a Hashtable under that key, so every
 * signature is emitted only once per factory. CreateClosureDelegate emits a small class that holds
 * a DynamicMethod and a delegate Type. Its one method turns a target object into a delegate bound
 * to it.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

internal sealed class DelegateTypeFactory
{
	public DelegateTypeFactory() {
		string assemblyGuidStr;
		Guid myGuid = Guid.NewGuid();

		delegateTypes = new Hashtable();

		assemblyGuidStr = myGuid.ToString();
		AssemblyName name = new AssemblyName(assemblyGuidStr);
		name.Version = new Version(1, 0, 0, 0);

		// The static AssemblyBuilder overload is tried first, and the AppDomain instance method is
		// the fallback. Invoke passes AppDomain.CurrentDomain as the target, which works for
		// either overload.
		MethodInfo defineDynamicAssemblyMethod =
			typeof(AssemblyBuilder).GetMethod(
				"DefineDynamicAssembly",
				new System.Type[] { typeof(AssemblyName), typeof(AssemblyBuilderAccess) });

		if (defineDynamicAssemblyMethod == null) {
			defineDynamicAssemblyMethod =
				typeof(AppDomain).GetMethod(
					"DefineDynamicAssembly",
					new System.Type[] { typeof(AssemblyName), typeof(AssemblyBuilderAccess) });
		}

		AssemblyBuilder assemblyBuilder = (AssemblyBuilder)defineDynamicAssemblyMethod.Invoke(
			AppDomain.CurrentDomain,
			new object[] { name, AssemblyBuilderAccess.Run });
		this.moduleBuilder = assemblyBuilder.DefineDynamicModule(assemblyGuidStr);

		Module[] mods = this.moduleBuilder.Assembly.GetModules();
		// The dynamic assembly has the single module defined above, so index 0 is that module.
		PrimaryModule = mods[0];
	}

	/// <summary>
	/// The key is computed once and stored back into a.dql, so later calls with the same cache key
	/// skip rebuilding the string. A Hashtable miss yields null, and a miss leads to emitting and
	/// caching a new type.
	/// </summary>
	internal Type GetDelegateType(DelegateCacheKey a, AssemblyAnchor f) {
		if (a.dql == null) {
			a.dql = BuildSignatureKey(f.efp, f.efq);
		}
		Type type = (Type)this.delegateTypes[a.dql];
		bool result;
		if (type != null) {
			result = false;
		} else {
			result = true;
		}
		bool flag = result;
		if (!flag) {
			return type;
		}
		type = this.DefineDelegateType(a.dql, f.efp, f.efq);
		this.delegateTypes[a.dql] = type;
		return type;
	}

	/// <summary>
	/// Returns an instance of a new emitted type whose constructor stores a and f. Its method,
	/// named a.Name, takes an object and returns a.CreateDelegate(f, thatObject).
	/// </summary>
	internal object CreateClosureDelegate(DynamicMethod a, Type f) {
		string text;
		TypeBuilder typeBuilder;
		Type dynamicMethodType;
		Type delegateStorageFieldType;
		FieldBuilder delegateStorageFieldBuilder;
		FieldBuilder tag;
		ConstructorBuilder constructorBuilder;
		ConstructorInfo objectConstructor;
		ILGenerator ilGenerator;

		System.Guid newGuid = System.Guid.NewGuid();

		text = newGuid.ToString();
		typeBuilder = this.moduleBuilder.DefineType(
			text,
			TypeAttributes.Sealed | TypeAttributes.Public | TypeAttributes.AutoClass,
			typeof(object));
		dynamicMethodType = typeof(DynamicMethod);
		delegateStorageFieldType = typeof(Type);
		// Field names come from the first and second groups of four characters of the new GUID
		// string.
		delegateStorageFieldBuilder = typeBuilder.DefineField(text.Substring(0, 4),
			dynamicMethodType,
			FieldAttributes.Private);
		tag = typeBuilder.DefineField(text.Substring(4, 4),
			delegateStorageFieldType,
			FieldAttributes.Private);

		// FamANDAssem combined with Family gives Public, so the constructor and the method below
		// are public.
		constructorBuilder = typeBuilder.DefineConstructor(
			MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig,
			CallingConventions.Standard,
			new Type[]
			{
				typeof(DynamicMethod),
				typeof(Type)
			});

		objectConstructor = typeof(object).GetConstructor(
			BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
			null,
			new Type[0],
			null);
		ilGenerator = constructorBuilder.GetILGenerator();
		// The emitted constructor runs object's constructor and then stores argument 1 (the
		// DynamicMethod) and argument 2 (the delegate Type) into the two fields.
		ilGenerator.Emit(OpCodes.Ldarg_0);
		ilGenerator.Emit(OpCodes.Call, objectConstructor);
		ilGenerator.Emit(OpCodes.Ldarg_0);
		ilGenerator.Emit(OpCodes.Ldarg_1);
		ilGenerator.Emit(OpCodes.Stfld, delegateStorageFieldBuilder);
		ilGenerator.Emit(OpCodes.Ldarg_0);
		ilGenerator.Emit(OpCodes.Ldarg_2);
		ilGenerator.Emit(OpCodes.Stfld, tag);
		ilGenerator.Emit(OpCodes.Ret);

		MethodAttributes attributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig;
		Type returnType = typeof(Delegate);
		Type[] parameterTypes = { typeof(object) };

		ilGenerator = typeBuilder.DefineMethod(a.Name, attributes, returnType, parameterTypes).GetILGenerator();

		ilGenerator.Emit(OpCodes.Ldarg_0);
		ilGenerator.Emit(OpCodes.Ldfld, delegateStorageFieldBuilder);

		MethodInfo method = typeof(DynamicMethod).GetMethod("CreateDelegate",
					  BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
					  null,
					  new Type[]
					  {
											typeof(Type),
											typeof(object)
					  },
					  null);

		ilGenerator.Emit(OpCodes.Ldarg_0);
		ilGenerator.Emit(OpCodes.Ldfld, tag);
		ilGenerator.Emit(OpCodes.Ldarg_1);
		ilGenerator.Emit(OpCodes.Callvirt, method);
		ilGenerator.Emit(OpCodes.Ret);

		// The emitted constructor takes a DynamicMethod and a Type, so a and f fit its signature.
		return Activator.CreateInstance(typeBuilder.CreateType(), a, f);
	}

	/// <summary>
	/// Emits a sealed MulticastDelegate subclass named by the key a. CodeTypeMask equals Runtime,
	/// so the runtime provides the bodies of the (object, IntPtr) constructor and of Invoke, as
	/// delegate types require. VtableLayoutMask equals NewSlot.
	/// </summary>
	private Type DefineDelegateType(string a, Type f, Type[] p)
	{
		TypeBuilder typeBuilder = this.moduleBuilder.DefineType(a, TypeAttributes.AutoClass | TypeAttributes.Sealed | TypeAttributes.Public, typeof(MulticastDelegate));
		Type[] parameterTypes = new Type[]
		{
			typeof(object),
			typeof(IntPtr)
		};
		typeBuilder.DefineConstructor(MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.RTSpecialName, CallingConventions.Standard, parameterTypes).SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
		typeBuilder.DefineMethod("Invoke", MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.Virtual | MethodAttributes.VtableLayoutMask, f, p).SetImplementationFlags(MethodImplAttributes.CodeTypeMask);
		return typeBuilder.CreateType();
	}

	private static string BuildSignatureKey(Type a, Type[] f)
	{
		if (f.Length == 0)
		{
			if (a == null)
			{
				return "@";
			}
			return a.FullName + "@";
		}
		else
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (a != null)
			{
				stringBuilder.Append(a.FullName);
			}
			stringBuilder.Append("@");
			Type[] array = f;
			for (int i = 0; i < array.Length; i++)
			{
				Type type = array[i];
				stringBuilder.Append(type.FullName);
			}
			return stringBuilder.ToString();
		}
	}

	private ModuleBuilder moduleBuilder;

	private Hashtable delegateTypes;

	public Module PrimaryModule;
}
