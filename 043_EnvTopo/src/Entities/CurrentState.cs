/*
 * Holds one static Action delegate that any code may set and read.
 */
using System;
using Microsoft.Practices.ObjectBuilder2;

namespace EnvTopo.Entities
{
    public static class CurrentState
    {
        public static Action Action { get; set; }
    }
}
