/*
 * Computes a 64-bit token from the assembly's public key token, its simple name and the metadata
 * tokens of two types, and caches the result in a shared IntegrityState. Calls from another
 * assembly get 0 instead of the token, and so do calls that fail a stack-frame check. The hashing
 * runs under a lock on that state only when state.rs() yields zero. SeedProbe mixes more metadata
 * tokens through dr helpers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

static partial class AssemblyIntegrityGuard
{
 /// <summary>
 /// Doubles as the lock object, so threads calling at the same time compute the token one after
 /// another.
 /// </summary>
 private static IntegrityState state = new IntegrityState();

 [MethodImpl(MethodImplOptions.NoInlining)]
 internal static long ComputeIntegrityToken()
 {
  // NoInlining keeps GetCallingAssembly pointing at the real caller rather than at a method this
  // call was folded into.
  if (Assembly.GetCallingAssembly() != typeof(AssemblyIntegrityGuard).Assembly) return 0;
  if (!IsTrustedCaller()) return 0;
  long k;
  lock (state)
  {
   k = state.rs();
   // Zero means no token yet; the new value is passed to state.rs(k) at the end.
   if (k == 0)
   {
    var assembly = Assembly.GetExecutingAssembly();
    var bytes = new List<byte>();
    AssemblyName name;
    try
    {
     name = assembly.GetName();
    }
    catch
    {
     // If GetName throws, the name is built by parsing FullName instead.
     name = new AssemblyName(assembly.FullName);
    }

    var publicKeyToken = name.GetPublicKeyToken();
    // An empty token is treated as no token, so an unsigned assembly contributes only its name
    // bytes.
    if (publicKeyToken != null && publicKeyToken.Length == 0) publicKeyToken = null;
    if (publicKeyToken != null) bytes.AddRange(publicKeyToken);
    bytes.AddRange(Encoding.Unicode.GetBytes(name.Name));

    var typeToken = GetMetadataToken(typeof(AssemblyIntegrityGuard));
    var probeToken = AssemblyProbeA.ro();
    // Bytes of the two metadata tokens are interleaved in a fixed order; reordering these lines
    // changes the resulting token.
    bytes.Add((byte) (typeToken >> 16));
    bytes.Add((byte) (probeToken >> 16));
    bytes.Add((byte) (typeToken >> 24));
    bytes.Add((byte) (probeToken >> 8));
    bytes.Add((byte) typeToken);
    bytes.Add((byte) (probeToken >> 24));
    bytes.Add((byte) (typeToken >> 8));
    bytes.Add((byte) probeToken);

    var count = bytes.Count;
    var hash = 0UL;
    // Each byte is mixed in with add, shift-add and xor-shift steps, and its list entry is zeroed
    // after use.
    for (var t = 0; t != count; t++)
    {
     hash += bytes[t];
     hash += hash << 20;
     hash ^= hash >> 12;
     bytes[t] = 0;
    }

    // A final mixing pass runs before the value is cast to long and xored with a fixed constant.
    hash += hash << 6;
    hash ^= hash >> 22;
    hash += hash << 30;
    k = (long) hash;
    k ^= 7049965238107016486L;

    state.rs(k);
   }
  }

  return k;
 }

 [MethodImpl(MethodImplOptions.NoInlining)]
 private static bool IsTrustedCaller()
 {
  if (!IsCalledFromOwnAssembly()) return false;
  return true;
 }

 [MethodImpl(MethodImplOptions.NoInlining)]
 private static bool IsCalledFromOwnAssembly()
 {
  var trace = new System.Diagnostics.StackTrace();
  // Frame 0 is this method, 1 is IsTrustedCaller and 2 is ComputeIntegrityToken, so frame 3 is
  // ComputeIntegrityToken's caller; NoInlining on all three keeps that count valid.
  var frame = trace.GetFrame(3);
  var method = frame?.GetMethod();
  var type = method?.DeclaringType;
  if (type == typeof(System.RuntimeMethodHandle)) return false;
  // A missing frame or method also ends here, as false.
  if (type == null) return false;
  if (type.Assembly != typeof(AssemblyIntegrityGuard).Assembly) return false;
  return true;
 }

 private static int GetMetadataToken(Type type)
 {
  return type.MetadataToken;
 }

 private sealed partial class AssemblyProbeA
 {
 }

 private sealed class AssemblyProbeB
 {
 }

 private sealed partial class IntegrityState
 {
  private int rq;
  private int rr;

  internal IntegrityState()
  {
   // Sets 0, the value ComputeIntegrityToken reads as not yet computed.
   rs(0);
  }
 }

 private sealed class SeedProbe
 {
  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static int ComputeSeed()
  {
   var typeToken = GetMetadataToken(typeof(SeedProbe));
   // The result depends on the metadata tokens of the nested types, so adding or reordering types
   // changes it.
   var mixed = dr.rw(dr.rv(GetMetadataToken(typeof(TypeProbeA)), GetMetadataToken(typeof(AssemblyProbeA))),
    dr.rw(GetMetadataToken(typeof(TypeProbeB)) ^ unchecked(-~-~-~~-(-~~1144172437)), TypeProbeA.rx()));

   return dr.ru(typeToken, mixed);
  }
 }

 private sealed partial class TypeProbeA
 {
 }

 private sealed class TypeProbeB
 {
 }

 private sealed class TypeProbeC
 {
 }
}
