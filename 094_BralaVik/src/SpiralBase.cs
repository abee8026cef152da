using System.Collections.Generic;
using g3;
using BralaVik.Common;

internal class SpiralBase
{
    public virtual SpiralType Kind { get; }

    /// <summary>The radius of given arc.</summary> 
    protected double Alpha = ResourceTables.GetDouble(5);

    /// <summary>The length of given segment.</summary> 
    protected double Beta = ResourceTables.GetDouble(5);

    public virtual IList<Vector2d> GeneratePoints() { return new List<Vector2d>(); }

    /// <paragraph>Factorial of number.</paragraph>
    /// <param name="x">Input value.</param> 
    protected double Factorial(int x)
    {
        if (x == ResourceTables.GetInt32(0))
            return ResourceTables.GetDouble(7);

        if (x == ResourceTables.GetInt32(1))
            return ResourceTables.GetDouble(7);

        return x * Factorial(x - ResourceTables.GetInt32(1));
    }
}
