/*
 * Evaluates orientation-style and in-circle determinants for 2D points using floating-point
 * filters. Each public method first computes its value in plain doubles and returns it when its
 * magnitude exceeds an error bound scaled by the sizes of the terms. Otherwise it recomputes with
 * expansions: arrays of doubles stored from smallest to largest magnitude, built from exact
 * products and sums. Helpers return the number of components they wrote. The static constructor
 * derives the epsilon and split constant that every bound and the exact product depend on.
 */
using HomogeneousPoint = Point2; // 068's Point2 (X, Y, weight, break flag), the same point
using System;
using System.Runtime.CompilerServices;

/// <summary>
/// 自适应精度几何谓词计算器
/// </summary>
internal sealed class RobustPredicates
{
    private static readonly double Epsilon;              // 机器精度
    private static readonly double Splitter;             // 分裂常量
    private static readonly double ResultErrorBound;     // 结果误差系数
    private static readonly double CcwErrorBoundA;       // 方向测试初始边界
    private static readonly double CcwErrorBoundB;       // 方向测试二级边界
    private static readonly double CcwErrorBoundC;       // 方向测试三级边界
    private static readonly double InCircleErrorBoundA;  // 首轮过滤阈值
    private static readonly double InCircleErrorBoundB;  // 二轮过滤阈值
    private static readonly double InCircleErrorBoundC;

    /// <summary>
    /// Halves tempResult until adding it to 1.0 no longer changes the sum, doubling tempBuffer on
    /// every second pass. For IEEE doubles this leaves Epsilon = 2^-53 and Splitter = 2^27 + 1, the
    /// constant Split uses to cut a double in two.
    /// </summary>
    static RobustPredicates()
    {
        double epsilon = 0.5;
        double tempResult = 1.0;
        double tempBuffer = 1.0;
        bool toggle = true;
        double previous;

        do
        {
            previous = 1.0 + tempResult;
            tempResult *= epsilon;
            if (toggle)
                tempBuffer *= 2.0;
            toggle = !toggle;
        } while (1.0 + tempResult != 1.0 && 1.0 + tempResult != previous);

        Epsilon = tempResult;                   // 设置机器精度
        Splitter = tempBuffer + 1.0;

        // 初始化回退边界
        ResultErrorBound = (3.0 + 8.0 * Epsilon) * Epsilon;
        // Each bound is a small multiple of Epsilon (Epsilon squared for the C bounds), later
        // multiplied by a sum of absolute terms. A computed value above that product is taken as
        // having its correct sign.
        CcwErrorBoundA = (3.0 + 16.0 * Epsilon) * Epsilon;
        CcwErrorBoundB = (2.0 + 12.0 * Epsilon) * Epsilon;
        CcwErrorBoundC = (9.0 + 64.0 * Epsilon) * Epsilon * Epsilon;
        InCircleErrorBoundA = (10.0 + 96.0 * Epsilon) * Epsilon;
        InCircleErrorBoundB = (4.0 + 48.0 * Epsilon) * Epsilon;
        InCircleErrorBoundC = (44.0 + 576.0 * Epsilon) * Epsilon * Epsilon;
    }

    /// <summary>
    /// 带误差过滤的快速计算，必要时回退到精确计算
    /// </summary>
    public double Orient2D(HomogeneousPoint a, HomogeneousPoint b, HomogeneousPoint c)
    {
        // The value is the cross product of a - c and b - c times the difference of their squared
        // lengths. For a = (1,0), b = (0,2), c = (0,0), the cross product is 2 and the lengths are
        // 1 and 4, so det = 2 * -3 = -6, far above the bound, and it is returned directly.
        double acx = a.X - c.X;
        double acy = a.Y - c.Y;
        double bcx = b.X - c.X;
        double bcy = b.Y - c.Y;

        double aclength = acx * acx + acy * acy;
        double bclength = bcx * bcx + bcy * bcy;

        double det = (acx * bcy - acy * bcx) * (aclength - bclength);

        // The fast value is returned only when it clears the bound scaled by the magnitudes of the
        // cross products and the squared lengths. When that term is 0, both sides are 0, so the refined path is taken.
        if (System.Math.Abs(det) > InCircleErrorBoundA * (System.Math.Abs(acx * bcy) + System.Math.Abs(acy * bcx)) * (aclength + bclength))
            return det;

        // 回退到精确计算
        return Orient2DRefined(a, b, c);
    }

    /// <summary>
    /// 精确计算后序结果（自适应精度）
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double Orient2DRefined(HomogeneousPoint a, HomogeneousPoint b, HomogeneousPoint c)
    {
        // Recomputes the same quantity. TwoProduct's tails are discarded here, so the squares
        // equal plain products and this filter repeats Orient2D's bound.
        double acx = a.X - c.X;
        double acy = a.Y - c.Y;
        double bcx = b.X - c.X;
        double bcy = b.Y - c.Y;

        //  扩展精度计算乘积
        double acxsq = TwoProduct(acx, acx, out _);
        double acysq = TwoProduct(acy, acy, out _);
        double bcxsq = TwoProduct(bcx, bcx, out _);
        double bcysq = TwoProduct(bcy, bcy, out _);

        double aclength = acxsq + acysq;
        double bclength = bcxsq + bcysq;
        double diff = aclength - bclength;

        // 初步符号判断
        double det = acx * bcy - acy * bcx;
        double s = det * diff;
        // Second filter, scaled like the first. Only values that fail it go on to
        // expansion arithmetic.
        if (System.Math.Abs(s) > InCircleErrorBoundA * (System.Math.Abs(acx * bcy) + System.Math.Abs(acy * bcx)) * (aclength + bclength))
            return s;

        // 完全精确计算
        double[] temp16_1 = new double[4];
        double[] temp16_2 = new double[4];
        // ProductDifference(x, x, -y, y) yields a four-component expansion of x*x + y*y. Adding
        // the negated second length leaves |a - c|² - |b - c|² in fin1, which holds at most 8
        // components.
        ProductDifference(acx, acx, -acy, acy, temp16_1);
        ProductDifference(bcx, bcx, -bcy, bcy, temp16_2);
        double[] fin1 = new double[8];
        int finnum = ExpansionSum(4, temp16_1, 4, Negate(temp16_2), fin1);

        double[] temp32 = new double[16];
        // The difference is scaled by the rounded cross product, so temp32 needs room for twice
        // fin1's 8 components. Estimate then adds them.
        finnum = ScaleExpansion(finnum, fin1, acx * bcy - acy * bcx, temp32);
        return Estimate(finnum, temp32);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double[] Negate(double[] v)
    {
        // Returns a new array and leaves the input untouched. ExpansionSum only adds, so a
        // difference is formed by adding a negated copy.
        double[] res = new double[v.Length];
        for (int i = 0; i < v.Length; i++) res[i] = -v[i];
        return res;
    }

    /// <summary>
    /// 内切圆测试（带误差过滤）
    /// </summary>
    public double InCircle(HomogeneousPoint a, HomogeneousPoint b, HomogeneousPoint c, HomogeneousPoint d)
    {
        // Translating by d gives the lifted 3x3 determinant. It is positive when d lies inside the
        // circle through a, b, c taken counterclockwise, negative outside, and zero on it.
        double adx = a.X - d.X;
        double ady = a.Y - d.Y;
        double bdx = b.X - d.X;
        double bdy = b.Y - d.Y;
        double cdx = c.X - d.X;
        double cdy = c.Y - d.Y;

        //  计算行列式三角展开项
        double bdxcdy = bdx * cdy;
        double cdxbdy = cdx * bdy;
        double alift = adx * adx + ady * ady;

        double cdxady = cdx * ady;
        double adxcdy = adx * cdy;
        double blift = bdx * bdx + bdy * bdy;

        double adxbdy = adx * bdy;
        double bdxady = bdx * ady;
        double clift = cdx * cdx + cdy * cdy;

        //  组合保留误差估计的结果项
        double det = alift * (bdxcdy - cdxbdy) +
                    blift * (cdxady - adxcdy) +
                    clift * (adxbdy - bdxady);

        // 快速判断阈值
        double permanent = System.Math.Abs(bdxcdy - cdxbdy) * alift +
                           System.Math.Abs(cdxady - adxcdy) * blift +
                           System.Math.Abs(adxbdy - bdxady) * clift;
        // permanent is the same sum with each minor taken in absolute value. For a = (1,0), b =
        // (0,1), c = (-1,0), d = (0,0), the minors are 1, 0, 1 and every lift is 1, so det = 2,
        // which clears the tiny bound.
        double errbound = InCircleErrorBoundA * permanent;
        // Only a value whose magnitude exceeds the bound is returned; anything else, zero
        // included, goes to InCircleExact.
        return (det > errbound || -det > errbound) ? det : InCircleExact(a, b, c, d, permanent);
    }

    private double InCircleExact(HomogeneousPoint a, HomogeneousPoint b, HomogeneousPoint c, HomogeneousPoint d,
                                       double permanent)
    {
        // 提取关键差值
        double adx = a.X - d.X, ady = a.Y - d.Y;
        double bdx = b.X - d.X, bdy = b.Y - d.Y;
        double cdx = c.X - d.X, cdy = c.Y - d.Y;

        double[] aDet = new double[8], bDet = new double[8];
        double[] cDet = new double[16];
        double[] ab = new double[16], bc = new double[16], ca = new double[16];
        double[] result = new double[32];

        // Step1：交叉乘积项
        double adxbdy = TwoProduct(adx, bdy, out double adxbdyTail);
        double bdxady = TwoProduct(bdx, ady, out double bdxadyTail);
        int abLength = ExpansionSum(2, new[] { adxbdyTail, adxbdy },
                              2, new[] { -bdxadyTail, -bdxady }, ab);

        double bdxcdy = TwoProduct(bdx, cdy, out double bdxcdyTail);
        double cdxbdy = TwoProduct(cdx, bdy, out double cdxbdyTail);
        int bcLength = ExpansionSum(2, new[] { bdxcdyTail, bdxcdy },
                               2, new[] { -cdxbdyTail, -cdxbdy }, bc);

        double cdxady = TwoProduct(cdx, ady, out double cdxadyTail);
        double adxcdy = TwoProduct(adx, cdy, out double adxcdyTail);
        int caLength = ExpansionSum(2, new[] { cdxadyTail, cdxady },
                              2, new[] { -adxcdyTail, -adxcdy }, ca);

        // Step2：平方计算
        double alift = TwoProduct(adx, adx, out _);
        alift += ady * ady;
        double blift = TwoProduct(bdx, bdx, out _);
        blift += bdy * bdy;
        double clift = TwoProduct(cdx, cdx, out _);
        clift += cdy * cdy;

        // Step3：向量缩放与求和
        int cDetLength = ScaleExpansion(abLength, ab, clift, cDet);  // ab * clift
        int aDetLength = ScaleExpansion(bcLength, bc, alift, aDet);  // bc * alift
        int bDetLength = ScaleExpansion(caLength, ca, blift, bDet);  // ca * blift
        // ab is reused as output only after cDet has been built from it; swapping these steps
        // would overwrite the minor before it is scaled. Its 16 slots fit the up to 8 + 8
        // components of aDet + bDet.
        int abDetLength = ExpansionSum(aDetLength, aDet, bDetLength, bDet, ab); // aDet + bDet
        int finallength = ExpansionSum(cDetLength, cDet, abDetLength, ab, result); // cDet + ab
        // Returns the largest-magnitude component as the determinant's approximation instead of
        // adding every component.
        return result[finallength - 1];
    }

    /// <summary>
    /// Multiplies an expansion of len &gt;= 1 components, stored in increasing magnitude, by b.
    /// Zero components are dropped, so h receives at most 2 * len entries.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int ScaleExpansion(int len, double[] a, double b, double[] h)
    {
        int count = 0;

        // 大数消元技术
        double Q = TwoProduct(a[0], b, out double R);
        // Q carries the running high part; the first product's tail is emitted at once when
        // nonzero.
        if (R != 0) h[count++] = R;

        for (int i = 1; i < len; i++)
        {
            double T = TwoProduct(a[i], b, out double E);
            // Adds the new tail E to Q exactly and emits the rounding error, then adds the head T
            // and emits that error too. Each further input component therefore adds at most two
            // outputs.
            double S = Q + E;
            double t = S - Q;
            double Sr = S - t;
            double er = Q - Sr;
            R = er + (E - t);
            if (R != 0) h[count++] = R;
            Q = T + S;
            R = S - (Q - T);
            if (R != 0) h[count++] = R;
        }

        // The final Q is written even when zero if nothing else was, so the result always has at
        // least one component. Scaling {0} by any b returns 1 with h[0] = 0.
        if (Q != 0 || count == 0) h[count++] = Q;
        return count;
    }

    /// <summary>
    /// 符号敏感的几何谓词计算
    /// </summary>
    /// <param name="a">起点</param>
    /// <param name="b">方向点</param>
    /// <param name="c">查询点</param>
    /// <param name="unitroundoff">为true时直接返回未经误差检查的结果</param>
    /// <returns>返回三角形面积的两倍</returns>
    public double Orient2DFiltered(HomogeneousPoint a, HomogeneousPoint b, HomogeneousPoint c, bool unitroundoff)
    {
        double det;

        // barea and aarea are the two products of the 2x2 orientation determinant. For a = (0,0),
        // b = (1,0), c = (0,1), barea = 0 and aarea = -1, so det = 1, positive with c left of a→b.
        double barea = (a.X - c.X) * (b.Y - c.Y);
        double aarea = (a.Y - c.Y) * (b.X - c.X);
        det = barea - aarea;

        double areabound;
        if (unitroundoff)
        {
            return det;
        }
        else
        {
            // When the products have opposite signs or barea is zero, the subtraction cannot
            // cancel, so the rounded det already has the right sign and skips the bound check.
            if (barea > 0.0)
            {
                if (aarea <= 0.0) return det;
                // Products of the same sign can cancel; the sum of their magnitudes scales
                // CcwErrorBoundA.
                areabound = barea + aarea;
            }
            else if (barea < 0.0)
            {
                if (aarea >= 0.0) return det;
                areabound = -barea - aarea;
            }
            else
            {
                return det;
            }

            double errbound = CcwErrorBoundA * areabound;
            return (det >= errbound || -det >= errbound) ? det : Orient2DAdaptive(a, b, c, areabound);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double Orient2DAdaptive(HomogeneousPoint a, HomogeneousPoint b, HomogeneousPoint c, double allsum)
    {
        double acx = a.X - c.X;
        double bcx = b.X - c.X;
        double acy = a.Y - c.Y;
        double bcy = b.Y - c.Y;

        double[] B = new double[5];
        double[] u = new double[5];
        double[] c1 = new double[8];
        double[] c2 = new double[12];
        double[] fin = new double[16];

        //  扩展精度乘积
        double detleft = TwoProduct(acx, bcy, out double detlefttail);
        double detright = TwoProduct(acy, bcx, out double detrighttail);
        double det = EstimateFromParts(detlefttail - detrighttail, detleft, -detright, B);

        if (System.Math.Abs(det) >= CcwErrorBoundB * allsum)
            return det;

        // 误差补偿计算
        double acxtail = TwoDiffTail(a.X, c.X, acx);
        double bcxtail = TwoDiffTail(b.X, c.X, bcx);
        double acytail = TwoDiffTail(a.Y, c.Y, acy);
        double bcytail = TwoDiffTail(b.Y, c.Y, bcy);

        if (acxtail == 0 && acytail == 0 && bcxtail == 0 && bcytail == 0)
            return det; // 无需补偿

        // The bound is set before det is corrected. The correction adds each difference times the
        // other point's tail.
        double errbound1 = CcwErrorBoundC * allsum + ResultErrorBound * System.Math.Abs(det);
        det += acx * bcytail + bcy * acxtail - (acy * bcxtail + bcx * acytail);

        if (System.Math.Abs(det) >= errbound1)
            return det;

        // 精确计算补偿项
        int ulength = ProductDifference(acxtail, bcy, acytail, bcx, u);
        int c1length = ExpansionSum(4, B, ulength, u, c1);

        ulength = ProductDifference(acx, bcytail, acy, bcxtail, u);
        int c2length = ExpansionSum(c1length, c1, ulength, u, c2);

        ulength = ProductDifference(acxtail, bcytail, acytail, bcxtail, u);
        int finnum = ExpansionSum(c2length, c2, ulength, u, fin);
        return fin[finnum - 1];
    }

    // 扩展精度乘积（返回乘积，尾项由 tail 输出）
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double TwoProduct(double a, double b, out double tail)
    {
        // a * b equals the returned product plus tail exactly, barring overflow or underflow. The
        // split halves are short enough that their partial products are exact, and subtracting
        // them from the rounded product leaves the lost part.
        double axby = a * b;
        Split(a, out double ahi, out double alo);
        Split(b, out double bhi, out double blo);
        double err1 = axby - ahi * bhi;
        double err2 = err1 - alo * bhi;
        double err3 = err2 - ahi * blo;
        tail = alo * blo - err3;
        return axby;
    }

    //  二进制分解（Veltkamp技巧）
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void Split(double a, out double high, out double low)
    {
        // Multiplying by Splitter and subtracting keeps the upper half of a's significand in high;
        // low takes the rest, and high + low equals a.
        double c = Splitter * a;
        double abig = c - a;
        high = c - abig;
        low = a - high;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double TwoDiffTail(double a, double b, double x)
    {
        // Given x as the rounded a - b, returns y with a - b = x + y exactly. Passing a negated b
        // gives the tail of a sum.
        double _a = a - x;
        double B = x + _a;
        double _B = _a - b;
        double _A = a - B;
        double y = _A + _B;
        return y;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private double EstimateFromParts(double a, double b, double c, double[] t)
    {
        // Adds b and c, then a, keeping the rounding error of each addition. t receives 0, the two
        // errors and the sum in slots 0 to 3, and Estimate adds them back.
        double x1 = b + c;
        double y1 = TwoDiffTail(b, -c, x1);
        double x2 = a + y1;
        double y2 = TwoDiffTail(a, -y1, x2);
        double sum = x2 + x1;
        double y3 = TwoDiffTail(x2, -x1, sum);
        t[0] = 0.0; t[1] = y2; t[2] = y3;
        t[3] = sum;
        return Estimate(4, t);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int ProductDifference(double a, double b, double c, double d, double[] t)
    {
        // 两步精确运算
        double ab = TwoProduct(a, b, out double abTail);
        double cd = TwoProduct(c, d, out double cdTail);
        double tailDiff = abTail - cdTail;
        t[0] = TwoDiffTail(abTail, cdTail, tailDiff);
        double sum = ab + tailDiff;
        double low = TwoDiffTail(ab, -tailDiff, sum);
        double rest = low - cd;
        t[1] = TwoDiffTail(low, cd, rest);
        double top = sum + rest;
        t[2] = TwoDiffTail(sum, -rest, top);
        t[3] = top;
        return 4;
    }

    private int ExpansionSum(int elen, double[] e, int flen, double[] f, double[] h)
    {
        double Q, R;
        // Merges e and f, each needing at least one component, taking next the component of
        // smaller magnitude. The test is true when |fnow| exceeds |enow|, so e supplies the next
        // component.
        double enow = e[0];
        double fnow = f[0];
        double T, S;
        int countE, p, q;
        p = q = 0;
        if (fnow > enow == fnow > -enow)
        {
            Q = enow;
            enow = ++p < elen ? e[p] : 0.0;
        }
        else
        {
            Q = fnow;
            fnow = ++q < flen ? f[q] : 0.0;
        }
        countE = 0;
        if ((p < elen) && (q < flen))
        {
            if (fnow > enow == fnow > -enow)
            {
                // The first addition uses the shorter error formula, since Q is no larger in
                // magnitude than the incoming term.
                S = enow + Q;
                T = S - enow;
                R = Q - T;
                enow = ++p < elen ? e[p] : 0.0;
            }
            else
            {
                S = fnow + Q;
                T = S - fnow;
                R = Q - T;
                fnow = ++q < flen ? f[q] : 0.0;
            }
            Q = S;
            if (R != 0.0) h[countE++] = R;
            // In the main merge, each step adds the next smallest component to Q with the full
            // two-sum, writing the nonzero rounding error and carrying the total.
            while ((p < elen) && (q < flen))
            {
                if (fnow > enow == fnow > -enow)
                {
                    S = Q + enow;
                    T = S - Q;
                    double virt = S - T;
                    double round = enow - T;
                    R = (Q - virt) + round;
                    enow = ++p < elen ? e[p] : 0.0;
                }
                else
                {
                    S = Q + fnow;
                    T = S - Q;
                    double virt = S - T;
                    double round = fnow - T;
                    R = (Q - virt) + round;
                    fnow = ++q < flen ? f[q] : 0.0;
                }
                Q = S;
                if (R != 0.0) h[countE++] = R;
            }
        }

        // Once one input is used up, the rest of the other is folded in the same way.
        while (p < elen)
        {
            S = Q + enow;
            T = S - Q;
            double virt = S - T;
            double round = enow - T;
            R = (Q - virt) + round;
            enow = ++p < elen ? e[p] : 0.0;
            Q = S;
            if (R != 0.0) h[countE++] = R;
        }

        while (q < flen)
        {
            S = Q + fnow;
            T = S - Q;
            double virt = S - T;
            double round = fnow - T;
            R = (Q - virt) + round;
            fnow = ++q < flen ? f[q] : 0.0;
            Q = S;
            if (R != 0.0) h[countE++] = R;
        }
        // Q is the largest component. It is written when nonzero or when nothing else was, so h
        // holds between 1 and elen + flen entries.
        if ((Q != 0.0) || (countE == 0)) h[countE++] = Q;
        return countE;
    }

    private double Estimate(int len, double[] e)
    {
        // Adds the components in stored order, smallest first, giving one double that approximates
        // the expansion.
        double Q = e[0];
        int h = 1;
        while (h < len)
        {
            Q += e[h];
            h++;
        }
        return Q;
    }
}
