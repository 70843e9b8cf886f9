using UnityEngine;

// Cardinal Cubic
// If the spacing is non-uniform (v2-v1) != (v1-v0) then it is known as Centripetal
public class PTCatmullRomSpline
{
    PTCubicPolynomial m_px;
    PTCubicPolynomial m_py;
    PTCubicPolynomial m_pz;

    public Vector3 Eval(float fT)
    {
        //x = f(t),  y = g(t)
        return new Vector3( m_px.Eval(fT), m_py.Eval(fT), m_pz.Eval(fT));
    }

    // This constructor treats the spacing as uniform
    public void InitCatmullRom(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
    {
        // Uniform Catmull-Rom: each tangent is half the chord across its neighbours, e.g. v0.x=0,
        // v2.x=4 gives 2 at v1.
        m_px.InitCubicPoly( v1.x, v2.x, 0.5f*(v2.x-v0.x), 0.5f*(v3.x-v1.x) );
        m_py.InitCubicPoly( v1.y, v2.y, 0.5f*(v2.y-v0.y), 0.5f*(v3.y-v1.y) );
        m_pz.InitCubicPoly( v1.z, v2.z, 0.5f*(v2.z-v0.z), 0.5f*(v3.z-v1.z) );
    }

    // Automatically work out the distance parameter from the distance between each vertex
    public void InitCentripetalCR(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
    {
        float dt0, dt1, dt2;
        // distances
        dt0 = Mathf.Pow((v0 - v1).sqrMagnitude, 0.25f);
        dt1 = Mathf.Pow((v1 - v2).sqrMagnitude, 0.25f);
        dt2 = Mathf.Pow((v2 - v3).sqrMagnitude, 0.25f);
        // Falls back for near-coincident points so the divisions in InitNonuniformCatmullRom never
        // divide by zero.
        if (dt1 < 1e-4f)
            dt1 = 1.0f;  // both v0 and v1 are the surface verts - use this instead of adjusting the tangent lengths later on
        if (dt0 < 1e-4f)
            dt0 = dt1;
        if (dt2 < 1e-4f)
            dt2 = dt1;  // matches the default tangent scaling of dt1 rather than the dt1+dt2 we know will happen in the next equations
        
        InitNonuniformCatmullRom(v0, v1, v2, v3, dt0, dt1, dt2);
    }

    // init the spline polynomials using the specified distances between each vertex
    void InitNonuniformCatmullRom(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, float dt0, float dt1, float dt2)
    {
        // compute tangents for internal verts
        // bound their values by the range of deltas to avoid line doubling back
        // e.g if all 4 points are collinear but the distances are not uniform then one tangent can go outside the curve
        Vector3 v1t = ((v1 - v0) / dt0 - (v2 - v0) / (dt0 + dt1) + (v2 - v1) / (dt1)) * dt1;
        // Multiplying by dt1 rescales both tangents to the 0..1 parameter range of the middle
        // segment.
        Vector3 v2t = ((v2 - v1) / dt1 - (v3 - v1) / (dt1 + dt2) + (v3 - v2) / dt2) * dt1;

        m_px.InitCubicPoly(v1.x, v2.x, v1t.x, v2t.x);
        m_py.InitCubicPoly(v1.y, v2.y, v1t.y, v2t.y);
        m_pz.InitCubicPoly(v1.z, v2.z, v1t.z, v2t.z);
    }
}
