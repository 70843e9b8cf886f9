using UnityEngine;

public class CustomSpawnLocationData : MonoBehaviour {



  

    public int iID = 0;

	public float fVehicleUnitArmorBuff = 0.0f;



    #region Spawn Locations Fields

    public float fWidth = 4.0f;

    public int iSpawnPoints = 4;



    


    public static Vector3 v3SpawnPointCubeDimension = new Vector3(0.2f, 0.2f, 0.2f);

    #endregion



    #region Jump Fields

    public float fJumpDistance = 5.0f;

    public float fJumpHeight = 2.0f;
    public AnimationCurve aJumpHeightCurve;

    public float fJumpTime = 1.0f;



    #endregion



    #region Z- position variation fields

    public float fZoffsetMin = -2.0f;

    public float fZoffsetMax = 2.0f;

    #endregion



    #region Move Delay Fields

    public float fMinMoveDelay = 0.4f;

    public float fMaxMoveDelay = 0.6f;

    #endregion



    #region Jump Fields

    [SerializeField]

    Vector3[] SpawnLocations = new Vector3[0];

    #endregion



   

    #region Custom Gizmos Start

    void Start()

    {

        // We define the spawn points

        SpawnLocations = new Vector3[iSpawnPoints];

        for (int i = 0; i < iSpawnPoints; i++)
        {
            // Points start at 0 and step by fWidth / iSpawnPoints, so with the defaults (4.0, 4)
            // they sit at x = 0, 1, 2, 3; the far edge is never reached. Zero points leaves an
            // empty array.
            SpawnLocations[i] = new Vector3((fWidth / (float)iSpawnPoints) * i, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Draws the spawn line and a small cube at each spawn point.
    /// </summary>
    /// 
    public void OnDrawGizmos()

    {
        Gizmos.color = Color.red;
        // The local matrix is replaced on the next line, so everything below is drawn in world
        // space with world positions.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.matrix = Matrix4x4.identity;

        // The gizmo line is centred on the transform and runs fWidth along its right axis, half on
        // each side.
        Vector3 v3StartLine = transform.position - transform.right * (fWidth / 2.0f);
        Vector3 v3EndLine = transform.position + transform.right * (fWidth / 2.0f);

        // draw small cubes at the spawn points
        Gizmos.DrawLine(v3StartLine, v3EndLine);

        for (int i = 0; i < iSpawnPoints; i++)
        {
            Gizmos.DrawCube(GetWorldPositionOfSpawnLocation(this, i), v3SpawnPointCubeDimension);
        }
    }



    #endregion



    #region Property Functions

    /// <summary>
    /// Gets the world position of spawn location.
    /// </summary>
    /// <returns>The world position of spawn location.</returns>
    /// <param name="spawnLocData">Spawn location data.</param>
    /// <param name="index">Index.</param>
    public static Vector3 GetWorldPositionOfSpawnLocation(CustomSpawnLocationData spawnLocData, int index)
    {
        // Splits the width into iSpawnPoints equal cells and returns the centre of cell index. For
        // fWidth 4 and 4 points the offsets from the centre are -1.5, -0.5, 0.5 and 1.5. Zero
        // points divides by zero, and the index is not range checked.
        Vector3 v3LocalPosition = spawnLocData.transform.position - spawnLocData.transform.right * (spawnLocData.fWidth / 2.0f) +
                                spawnLocData.transform.right * (spawnLocData.fWidth / spawnLocData.iSpawnPoints * index) +
                                spawnLocData.transform.right * (spawnLocData.fWidth / spawnLocData.iSpawnPoints / 2.0f);

        return v3LocalPosition;
    }

    /// <summary>
    /// Gets the world position of the spawn location.
    /// </summary>
    /// <returns>The world position of spawn location.</returns>
    /// <param name="index">Index.</param>
    public Vector3 GetWorldPositionOfSpawnLocation(int index)
    {
        return GetWorldPositionOfSpawnLocation(this, index);
    }

    /// <summary>
    /// Gets the location where the jumping units should get as there end position
    /// </summary>
    /// <returns>The world position of the end locaion.</returns>
    /// <param name="index">Index.</param>
    public Vector3 GetWorldPositionOfJumpEndLocation(int index)
    {
        // The jump target is the spawn point moved fJumpDistance along forward and raised by
        // fJumpHeight in world up.
        Vector3 v3EndLoc = GetWorldPositionOfSpawnLocation(index) + transform.forward * fJumpDistance +
                             new Vector3(0.0f, fJumpHeight, 0.0f);

        return v3EndLoc;
    }



    public void SetAmountOfSpawnPoints(int iAmount)
    {
        // Only the count changes; SpawnLocations is sized in Start and is not rebuilt here.
        iSpawnPoints = iAmount;
    }



    public float GetZOffsetMin()
    {
        return fZoffsetMin;
    }

    public float GetZOffsetMax()
    {
        return fZoffsetMax;
    }

    public float GetMinMoveDelay()
    {
        return fMinMoveDelay;
    }

    public float GetMaxMoveDelay()
    {
        return fMaxMoveDelay;
    }

    public float GetJumpDistance()
    {
        return fJumpDistance;
    }

    public float GetJumpTime()
    {
        return fJumpTime;
    }

    public float GetJumpHeight()

    {

        return fJumpHeight;

    }



    public AnimationCurve GetJumpHeightCurve()
    {
        return aJumpHeightCurve;
    }

    public float VehicleUnitArmorBuff

	{

		get

		{

			return fVehicleUnitArmorBuff;

		}

		set

		{

			fVehicleUnitArmorBuff = value;

		}

	}



    #endregion

}
