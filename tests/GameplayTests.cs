using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GameplayTests
{
	// A gun whose script is set up as a prefab would be: fields filled before it wakes.
	static T MakeGunPart<T>(out GameObject child) where T : MonoBehaviour
	{
		GameObject gun = new GameObject("gun");
		gun.SetActive(false);
		child = new GameObject("part");
		child.transform.SetParent(gun.transform);
		child.transform.localPosition = new Vector3(0f, 1f, 2f);
		return gun.AddComponent<T>();
	}

	[Fact]
	public void BarrelRecoilKicksOutAndComesBackToRest()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.05f;
		GameObject barrel;
		GunBarrelRecoil recoil = MakeGunPart<GunBarrelRecoil>(out barrel);
		recoil.m_barrel = barrel;
		recoil.m_distance = 0.4f;
		recoil.m_duration = 0.5f;
		recoil.gameObject.SetActive(true);

		recoil.Trigger();
		EnginePlayer.RunFrames(5);
		Assert.Equal(2.4f, barrel.transform.localPosition.z, 3);
		EnginePlayer.RunFrames(5);
		Assert.Equal(2f, barrel.transform.localPosition.z, 3);
		Assert.Equal(1f, barrel.transform.localPosition.y, 3);
	}

	[Fact]
	public void BarrelRecoilRetriggeredPastItsPeakDoesNotJump()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.05f;
		GameObject barrel;
		GunBarrelRecoil recoil = MakeGunPart<GunBarrelRecoil>(out barrel);
		recoil.m_barrel = barrel;
		recoil.m_distance = 0.4f;
		recoil.m_duration = 0.5f;
		recoil.gameObject.SetActive(true);

		recoil.Trigger();
		EnginePlayer.RunFrames(7);
		Assert.Equal(2f + 0.4f * Mathf.Sin(0.3f * Mathf.PI), barrel.transform.localPosition.z, 3);
		// The timer (0.3) is mirrored onto the rising side (0.7), so the next frame is at 0.6 of the pulse,
		// not back at its start.
		recoil.Trigger();
		EnginePlayer.RunFrames(1);
		Assert.Equal(2f + 0.4f * Mathf.Sin(0.6f * Mathf.PI), barrel.transform.localPosition.z, 3);
	}

	[Fact]
	public void BarrelGlowWarmsUpOnAShotAndFadesOutOverTheCooldown()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.05f;
		GameObject glowObject;
		GunBarrelHeatGlow heat = MakeGunPart<GunBarrelHeatGlow>(out glowObject);
		MeshRenderer glow = glowObject.AddComponent<MeshRenderer>();
		glow.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		heat.m_glow = glow;
		heat.gameObject.SetActive(true);
		Assert.False(glowObject.activeSelf);

		heat.Trigger();
		// Up at 6 a second: full after four frames of 0.05 s.
		EnginePlayer.RunFrames(4);
		Assert.True(glowObject.activeSelf);
		Assert.Equal(1f, glow.material.color.a, 3);

		// Down by one every 4 s.
		EnginePlayer.RunFrames(40);
		Assert.Equal(0.5f, glow.material.color.a, 2);
		EnginePlayer.RunFrames(41);
		Assert.False(glowObject.activeSelf);
	}

	[Fact]
	public void BarrelGlowHeatStacksOnlyUpToItsCap()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.05f;
		GameObject glowObject;
		GunBarrelHeatGlow heat = MakeGunPart<GunBarrelHeatGlow>(out glowObject);
		MeshRenderer glow = glowObject.AddComponent<MeshRenderer>();
		glow.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		heat.m_glow = glow;
		heat.gameObject.SetActive(true);

		for (int i = 0; i < 5; i++)
		{
			heat.Trigger();
			EnginePlayer.RunFrames(5);
		}
		// Capped at 1.5, then four frames of fading each round: 1.45 left. What is above 1 holds full glow.
		EnginePlayer.RunFrames(30);
		Assert.Equal(1f, glow.material.color.a, 3);
		EnginePlayer.RunFrames(46);
		Assert.Equal(0.5f, glow.material.color.a, 2);
		EnginePlayer.RunFrames(41);
		Assert.False(glowObject.activeSelf);
	}

	[Fact]
	public void CatmullRomSegmentRunsFromTheSecondPointToTheThird()
	{
		PTCatmullRomSpline spline = new PTCatmullRomSpline();
		Vector3 v0 = new Vector3(0f, 0f, 0f), v1 = new Vector3(1f, 2f, 0f), v2 = new Vector3(3f, 2f, 1f), v3 = new Vector3(4f, 0f, 1f);
		spline.InitCatmullRom(v0, v1, v2, v3);
		Assert.Equal(0f, (spline.Eval(0f) - v1).magnitude, 4);
		Assert.Equal(0f, (spline.Eval(1f) - v2).magnitude, 4);

		// Evenly spaced points on a line: the curve is that line, walked evenly.
		spline.InitCatmullRom(Vector3.zero, Vector3.right, Vector3.right * 2f, Vector3.right * 3f);
		Assert.Equal(1.25f, spline.Eval(0.25f).x, 4);
		Assert.Equal(0f, spline.Eval(0.25f).y, 4);
	}

	[Fact]
	public void CentripetalCatmullRomStaysFiniteWithRepeatedEndPoints()
	{
		PTCatmullRomSpline spline = new PTCatmullRomSpline();
		Vector3 a = new Vector3(1f, 0f, 0f), b = new Vector3(5f, 0f, 3f);
		// A path's first and last segments repeat their end point.
		spline.InitCentripetalCR(a, a, b, b);
		for (float t = 0f; t <= 1f; t += 0.25f)
		{
			Vector3 p = spline.Eval(t);
			Assert.False(float.IsNaN(p.x) || float.IsNaN(p.z) || float.IsInfinity(p.x));
		}
		Assert.Equal(0f, (spline.Eval(0f) - a).magnitude, 4);
		Assert.Equal(0f, (spline.Eval(1f) - b).magnitude, 4);
		// Collinear points: the curve stays on the segment.
		Vector3 mid = spline.Eval(0.5f);
		Assert.Equal(mid.x - 1f, (mid.z) * 4f / 3f, 3);
	}

	[Fact]
	public void CameraShakeFadesWithItsTimerAndEnds()
	{
		Random.InitState(7);
		CameraShake shake = new CameraShake();
		shake.TriggerBigShake();
		// The big shake starts at up to 0.5 x 2 = 1 unit and lasts a second.
		shake.Process(0.1f);
		Assert.True(shake.GetPositionOffset().magnitude <= 1f);
		float fLate = 0f;
		for (int i = 0; i < 8; i++)
		{
			shake.Process(0.1f);
			fLate = shake.GetPositionOffset().magnitude;
		}
		Assert.True(fLate <= 0.5f * 0.4f + 1e-4f);
		shake.Process(0.5f);
		shake.Process(0.1f);
		Assert.Equal(Vector3.zero, shake.GetPositionOffset());
	}

	[Fact]
	public void DecalListDropsExpiredDecalsAndIndexesTwoTrianglesADecal()
	{
		DecalInstanceList list = new DecalInstanceList(null);
		DecalInstance early = list.CreateDecal();
		early.fDespawnTime = 1f;
		DecalInstance late = list.CreateDecal();
		late.fDespawnTime = 3f;
		list.AddDecal(early);
		list.AddDecal(late);

		Assert.False(list.Update(0.5f, 0.5f));
		Assert.True(list.Update(2f, 1.5f));
		Assert.Same(late, list.m_Instances[0]);
		Assert.Single(list.m_Instances);

		// Two decals after four other vertices: quads 4..7 and 8..11, the rest of the buffer degenerate.
		list.ReallocIndexData(4, 2);
		Assert.Equal(new int[] { 4, 5, 6, 4, 6, 7, 8, 9, 10, 8, 10, 11 }, new List<int>(list.m_aIndices).GetRange(0, 12).ToArray());
		Assert.Equal(0, list.m_aIndices[12]);
		Assert.True(list.m_aIndices.Length >= 12);
	}

	[Fact]
	public void MeleeCameraIsValidOnlyWithEveryTracksClipAndConfinedWhereAsked()
	{
		EnginePlayer.Reset();
		MeleeSequence seq = ScriptableObject.CreateInstance<MeleeSequence>();
		MeleeAnimTrack strike = new MeleeAnimTrack();
		strike.CameraAnimA = new AnimationClip();
		strike.CameraAnimC = new AnimationClip();
		MeleeAnimTrack parry = new MeleeAnimTrack();
		parry.CameraAnimA = new AnimationClip();
		parry.CameraAnimB = new AnimationClip();
		parry.CameraAnimC = new AnimationClip();
		seq.Tracks = new List<MeleeAnimTrack> { strike, parry };

		Assert.True(seq.IsCameraValid(0, false));
		Assert.False(seq.IsCameraValid(1, false));
		// By default only camera C is for confined spaces.
		Assert.False(seq.IsCameraValid(0, true));
		Assert.True(seq.IsCameraValid(2, true));
		Assert.False(seq.IsCameraValid(3, false));
	}

	[Fact]
	public void SpawnLineSplitsIntoCellsAndJumpsEndAheadAndAbove()
	{
		EnginePlayer.Reset();
		GameObject go = new GameObject("spawnLine");
		go.transform.position = new Vector3(10f, 0f, 5f);
		// Turned a quarter: its right is world -z, its forward world +x.
		go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		CustomSpawnLocationData line = go.AddComponent<CustomSpawnLocationData>();
		line.fWidth = 8f;
		line.SetAmountOfSpawnPoints(4);

		// Cells of 2 across 8 units centred on the transform: -3, -1, 1, 3 along its right.
		Assert.Equal(0f, (line.GetWorldPositionOfSpawnLocation(0) - new Vector3(10f, 0f, 8f)).magnitude, 3);
		Assert.Equal(0f, (line.GetWorldPositionOfSpawnLocation(3) - new Vector3(10f, 0f, 2f)).magnitude, 3);
		Assert.Equal(0f, (line.GetWorldPositionOfJumpEndLocation(1) - new Vector3(15f, 2f, 6f)).magnitude, 3);
	}
}
