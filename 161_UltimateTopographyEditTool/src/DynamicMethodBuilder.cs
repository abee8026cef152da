/*
 * Compiles a Body into a DynamicMethod. The signature comes either from an existing MethodBase or
 * from the Body's own type references, and a non-static body gets the declaring type as its first
 * parameter. Locals are encoded into a signature, Body.Filter writes the IL bytes through a
 * BinaryWriter, and any exception clauses are encoded into a separate section. All of these are
 * handed to DynamicILInfo, and the resolved types stay in the builder's properties after the call.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

internal sealed class DynamicMethodBuilder {

    readonly Module Module;
    readonly MethodBase Original;

    private Type DeclaringType { get; set; }
    public Type ReturnType { get; private set; }
    public Type[] ArgumentTypes { get; private set; }

    public DynamicMethodBuilder(Module module, MethodBase original) {
        Module = module;
        Original = original;
    }

    internal DynamicMethod _Generate(Body body) {
        // create the method
        if (Original != null) {
            // The dynamic method takes the original's name.
            body.Method = Original.Name;
            MethodInfo origMethod = Original as MethodInfo;
            body.Inline = true;
            DeclaringType = Original.DeclaringType;
            // Constructors are not MethodInfo, so ReturnType is left as it was. On a fresh builder
            // that is null, which DynamicMethod treats as void.
            if (origMethod != null)
                ReturnType = origMethod.ReturnType;
            ParameterInfo[] parameters = Original.GetParameters();
            ArgumentTypes = new Type[parameters.Length];
            for (int i = 0; i < parameters.Length; i++) {
                ArgumentTypes[i] = parameters[i].ParameterType;
            }
        } else {
            // Without an original, the owner, return and argument types are resolved from the
            // body's references with no context.
            DeclaringType = AsmHelper.Resolve(body.OwnerType, null);
            ReturnType = AsmHelper.Resolve(body.ReturnType, null);
            ArgumentTypes = AsmHelper.Resolve(body.ArgumentTypes, null);
        }

        Type[] argTypes = ArgumentTypes;
        if (body.IsStatic) {
            argTypes = ArgumentTypes;
        } else {
            // A DynamicMethod is static, so an instance body gets its receiver as an explicit
            // first parameter: (int, string) on Foo becomes (Foo, int, string).
            argTypes = new Type[ArgumentTypes.Length + 1];
            argTypes[0] = DeclaringType;
            if (ArgumentTypes.Length != 0)
                Array.Copy(ArgumentTypes, 0, argTypes, 1, ArgumentTypes.Length);
        }

        DynamicMethod method = _CreateDynamicMethod(body.Method, ReturnType, argTypes, DeclaringType);

        // generate the body
        DynamicILInfo il = method.GetDynamicILInfo();

        // generate locals
        SignatureHelper localSig = SignatureHelper.GetLocalVarSigHelper();
        for (int i = 0; i < body.LocalTypes.Length; i++) {
            // Each local type is resolved with the body as context, in declaration order, since IL
            // refers to locals by index.
            Type localType = AsmHelper.Resolve(body.LocalTypes[i], body);
            localSig.AddArgument(localType);
        }
        method.InitLocals = body.InitLocals;

        // generate IL
        byte[] localSigMeta = localSig.GetSignature();
        il.SetLocalSignature(localSigMeta);

        using (MemoryStream mstream = new MemoryStream()) {
            using (BinaryWriter writer = new BinaryWriter(mstream)) {
                // The body's writer emits the IL bytes into the stream and can use il to obtain
                // tokens for the members it references.
                body.Filter.Write(body, writer, il);

                // write exception handlers
                if (body.ExceptionHandlers.Length != 0) {
                    // pad to align 4
                    mstream.Position += 3;
                    mstream.Position &= ~3L;

                    // The clauses are passed to SetExceptions rather than written into the code
                    // bytes.
                    byte[] exmeta = EncodeExceptionHandlers(il, body.ExceptionHandlers, body.RuntimeInlineEH);

                    // tell IL we have exception handlers
                    il.SetExceptions(exmeta);
                }

                // done
                byte[] bytes = mstream.ToArray();
                // The written IL becomes the method's code, with the body's MaxStack as the stack
                // limit.
                il.SetCode(bytes, body.MaxStack);
            }
        }

        return method;
    }

    static byte[] EncodeExceptionHandlers(DynamicILInfo il, ExceptionHandlerInfo[] handlers, bool forceFat) {
        using (MemoryStream mstream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(mstream)) {
            // write exception handlers
            if (handlers.Length < 21 && !forceFat && FitsSmallFormat(handlers)) {
                // The small section is used only with 20 or fewer clauses, no forced fat format
                // and every value in range. 20 × 12 + 4 = 244 still fits the one-byte size, while
                // 21 clauses would need 256.
                writer.Write((byte)0x01); // small exception handler section
                writer.Write((byte)(handlers.Length * 12 + 4)); // section data size
                writer.Write(new byte[2]); // pad

                foreach (var eh in handlers) {
                    WriteSmallExceptionHandler(il, writer, eh);
                }
            } else {
                // 0x41 marks a fat exception section, and its data size is a 3-byte little-endian
                // value. Two clauses give 2 × 24 + 4 = 52, written as 0x34, 0x00, 0x00.
                writer.Write((byte)0x41); // fat exception handler section
                uint length = (uint)(handlers.Length * 24 + 4);
                writer.Write((byte)(length & 0xFF));
                writer.Write((byte)(length >> 8 & 0xFF));
                writer.Write((byte)(length >> 16 & 0xFF));

                foreach (var eh in handlers) {
                    WriteFatExceptionHandler(il, writer, eh);
                }
            }

            return mstream.ToArray();
        }
    }

    private static bool FitsSmallFormat(ExceptionHandlerInfo[] handlers) {
        foreach (var eh in handlers) {
            // Small clauses store offsets in 2 bytes and lengths in 1, so any larger value forces
            // the fat format.
            if (eh.TryOffset > 0xFFFF || eh.TryLength > 0xFF || eh.HandlerOffset > 0xFFFF || eh.HandlerLength > 0xFF)
                return false;
        }
        return true;
    }

    static void WriteSmallExceptionHandler(DynamicILInfo il, BinaryWriter writer, ExceptionHandlerInfo handler) {
        // In the small form, offsets are 2 bytes and lengths are 1 byte; it is used only when every
        // value fits.
        writer.Write((ushort)handler.Kind);
        writer.Write((ushort)handler.TryOffset);
        writer.Write((byte)handler.TryLength);
        writer.Write((ushort)handler.HandlerOffset);
        writer.Write((byte)handler.HandlerLength);
        WriteHandlerType(il, writer, handler);
    }

    static void WriteFatExceptionHandler(DynamicILInfo il, BinaryWriter writer, ExceptionHandlerInfo handler) {
        // Each fat clause is six 4-byte fields, 24 bytes in all, which matches the size counted in
        // EncodeExceptionHandlers.
        writer.Write((uint)handler.Kind);
        writer.Write((uint)handler.TryOffset);
        writer.Write((uint)handler.TryLength);
        writer.Write((uint)handler.HandlerOffset);
        writer.Write((uint)handler.HandlerLength);
        WriteHandlerType(il, writer, handler);
    }

    static void WriteHandlerType(DynamicILInfo il, BinaryWriter writer, ExceptionHandlerInfo handler) {
        // The last 4-byte field holds a token for the catch type, the filter code offset, or zero
        // for other kinds.
        switch (handler.Kind) {
            case ExceptionHandlerKind.Catch:
                // The catch type is resolved and turned into a token scoped to this dynamic
                // method.
                writer.Write((uint)il.GetTokenFor(AsmHelper.Resolve(handler.CatchType, null).TypeHandle));
                break;

            case ExceptionHandlerKind.Filter:
                writer.Write((uint)handler.FilterOffset);
                break;

            default:
                writer.Write(0);
                break;
        }
    }

    DynamicMethod _CreateDynamicMethod(string name, Type returnType, Type[] parameterTypes, Type owner) {
        // With no owner, the method is tied to the module and visibility checks are skipped. With
        // an owner, it is attached to that type as public static and visibility checks stay on.
        if (owner == null)
            return new DynamicMethod(name, returnType, parameterTypes, Module, true);
        return new DynamicMethod(name,
            attributes: MethodAttributes.Public | MethodAttributes.Static,
            callingConvention: CallingConventions.Standard,
            returnType: returnType,
            parameterTypes: parameterTypes,
            owner: owner,
            skipVisibility: false);
    }
}
