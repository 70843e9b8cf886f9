using UnityEngine;

public struct PTCubicPolynomial
{
    float c0, c1, c2, c3;

    // Evaluate cubic polynomial at given value
    public float Eval(float t)
    {
        var t2 = t * t;
        var t3 = t2 * t;

        return c0 + c1 * t + c2 * t2 + c3 * t3;
    }

    // Compute coefficients for a cubic polynomial
    //  p(0) = x0, p(1) = x1, 
    //  p'(0) = t0, p'(1) = t1.
    public void InitCubicPoly(float x0, float x1, float t0, float t1)
    {
        // Hermite form: with these coefficients Eval(0)=x0 and Eval(1)=x1, and the slopes there
        // are t0 and t1.
        c0 = x0;
        c1 = t0;
        c2 = -3 * x0 + 3 * x1 - 2 * t0 - t1;
        c3 = 2 * x0 - 2 * x1 + t0 + t1;
    }
}
