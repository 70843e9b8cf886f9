using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GameplayTests : System.IDisposable
{
	readonly string m_oldPersistentDataPath = EnginePlayer.PersistentDataPath;
	string m_tempFolder;

	public void Dispose()
	{
		EnginePlayer.PersistentDataPath = m_oldPersistentDataPath;
		EnginePlayer.Reset();
		if (m_tempFolder != null && System.IO.Directory.Exists(m_tempFolder))
		{
			System.IO.Directory.Delete(m_tempFolder, true);
		}
	}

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

	// The level's objects the game's units reach for, on a save of their own.
	void MakeLevelInput()
	{
		m_tempFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gameplay-tests-" + System.Guid.NewGuid().ToString("N"));
		EnginePlayer.PersistentDataPath = m_tempFolder;
		new GameObject("input").AddComponent<ForceTouchProcessor>();
		new GameObject("audio").AddComponent<PTAudio>();
		// The knight's integrity thresholds, as the code reads them: fractions of full integrity.
		PTXmlResourceContainer.Load("CoreValues");
		CoreValues.Init();
		CoreValues.Get().StrInt.MH = 0.2f;
		CoreValues.Get().StrInt.TFP = 0.4f;
		CoreValues.Get().StrInt.LM = 0.5f;
		// As the level does when it starts.
		ScoreData.GetInstance().OnLevelStarted();
	}

	static AttackableObject MakeUnit(string name, Vector3 pos, float baseHP)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = pos;
		AttackableObject unit = go.AddComponent<AttackableObject>();
		unit.Faction = FactionType.Ork;
		unit.ApproxHeight = 2f;
		ArmorDef armor = ScriptableObject.CreateInstance<ArmorDef>();
		armor.BaseHP = baseHP;
		for (int i = 0; i < armor.Resistances.Length; i++) armor.Resistances[i] = 1f;
		unit.Armor = armor;
		go.SetActive(true);
		return unit;
	}

	static AttackInfo Blast(float damage, float falloff)
	{
		AttackInfo atk = new AttackInfo(AttackType.VehicleExplosion, AttackSource.Environment, damage);
		atk.SourceFaction = FactionType.DarkAngel;
		atk.DamageType = AttackDamageType.AOE;
		atk.AoEPercentage = 0.5f;
		atk.BlastRadius = 10f;
		atk.FalloffPercentage = falloff;
		atk.HitPos = new Vector3(0f, 1f, 0f);
		return atk;
	}

	[Fact]
	public void BlastHitsTheDirectTargetInFullAndOthersInItsRadiusByDistance()
	{
		EnginePlayer.Reset();
		MakeLevelInput();
		AttackableObjectManager.Reset();
		AttackableObject direct = MakeUnit("direct", Vector3.zero, 100f);
		AttackableObject near = MakeUnit("near", new Vector3(3f, 0f, 0f), 100f);
		AttackableObject edge = MakeUnit("edge", new Vector3(8f, 0f, 0f), 100f);
		AttackableObject outside = MakeUnit("outside", new Vector3(0f, 0f, 12f), 100f);
		EnginePlayer.RunFrames(1);
		float fScale = direct.GetInitialHP() / 100f;

		AttackableObjectManager.ApplyDamage(Blast(40f, 0.5f), direct);
		// 40 to the direct hit; half of it spread: 20 inside the falloff start (5), 8 at 8 of 10.
		Assert.Equal(100f * fScale - 40f, direct.GetHP(), 3);
		Assert.Equal(100f * fScale - 20f, near.GetHP(), 3);
		Assert.Equal(100f * fScale - 8f, edge.GetHP(), 3);
		Assert.Equal(100f * fScale, outside.GetHP(), 3);
	}

	[Fact]
	public void BlastFalloffStartsAtItsShareOfTheRadiusAndEndsAtTheEdge()
	{
		EnginePlayer.Reset();
		MakeLevelInput();
		AttackableObjectManager.Reset();
		AttackableObject direct = MakeUnit("direct", Vector3.zero, 100f);
		AttackableObject atStart = MakeUnit("atStart", new Vector3(8f, 0f, 0f), 100f);
		AttackableObject between = MakeUnit("between", new Vector3(0f, 0f, 9f), 100f);
		EnginePlayer.RunFrames(1);
		float fFull = atStart.GetHP();

		// Falloff from 8 of 10: full share just at 8, half of it at 9.
		AttackableObjectManager.ApplyDamage(Blast(40f, 0.8f), direct);
		Assert.Equal(fFull - 20f, atStart.GetHP(), 3);
		Assert.Equal(fFull - 10f, between.GetHP(), 3);

		// No falloff start: the share falls evenly from the centre, and stays finite.
		AttackableObjectManager.ApplyDamage(Blast(40f, 0f), direct);
		Assert.Equal(fFull - 20f - 4f, atStart.GetHP(), 3);
		Assert.False(between.IsDead());
	}

	[Fact]
	public void ArmourResistanceScalesDamageAndAKilledUnitTakesNoMore()
	{
		EnginePlayer.Reset();
		MakeLevelInput();
		AttackableObjectManager.Reset();
		AttackableObject unit = MakeUnit("tank", Vector3.zero, 100f);
		unit.Armor.Resistances[(int)AttackType.VehicleExplosion] = 0.5f;
		EnginePlayer.RunFrames(1);
		float fFull = unit.GetHP();

		AttackInfo atk = new AttackInfo(AttackType.VehicleExplosion, AttackSource.Environment, 30f);
		atk.SourceFaction = FactionType.DarkAngel;
		unit.OnAttacked(atk);
		Assert.Equal(fFull - 15f, unit.GetHP(), 3);

		// Its own side does it no harm.
		AttackInfo friendly = new AttackInfo(AttackType.VehicleExplosion, AttackSource.Environment, 30f);
		friendly.SourceFaction = FactionType.Ork;
		unit.OnAttacked(friendly);
		Assert.Equal(fFull - 15f, unit.GetHP(), 3);

		// The level's unit highlights, which a death clears (not run here: it draws over the game's frame).
		new GameObject("highlights").AddComponent<UnitHighlightManager>();
		Assert.Equal(1, AttackableObjectManager.GetActiveObjectCount(typeof(AttackableObject)));
		unit.Kill(AttackType.VehicleExplosion, AttackSource.Environment);
		Assert.True(unit.IsDead());
		Assert.Equal(0, AttackableObjectManager.GetActiveObjectCount(typeof(AttackableObject)));
		Assert.Equal(0f, unit.GetHP());
		AttackableObjectManager.ApplyDamage(new AttackInfo(AttackType.VehicleExplosion, AttackSource.Environment, 30f), unit);
		Assert.Equal(0f, unit.GetHP());
	}

	[Fact]
	public void HostileHeightSpanReachesTheTopOfTheTallestUnitInView()
	{
		EnginePlayer.Reset();
		MakeLevelInput();
		AttackableObjectManager.Reset();
		MakeUnit("low", Vector3.zero, 100f).LookedAt = true;
		MakeUnit("high", new Vector3(5f, 3f, 0f), 100f).LookedAt = true;
		MakeUnit("unseen", new Vector3(0f, 20f, 5f), 100f);

		List<Vector3> points = new List<Vector3>();
		float fMinY, fMaxY;
		AttackableObjectManager.GetHostileObjectPositions(points, out fMinY, out fMaxY);
		// Two units 2 high, at 0 and 3: the span runs from the lower's feet to the higher's head.
		Assert.Equal(2, points.Count);
		Assert.Equal(0f, fMinY, 3);
		Assert.Equal(5f, fMaxY, 3);
	}

	[Fact]
	public void FrontEndPostEffectsFollowTheFrontEndBloomSetting()
	{
		EnginePlayer.Reset();
		MakeLevelInput();
		EUserVisualQualityLevels eOldQuality = PerformanceManager.UserQualityLevel;
		bool bOldInGame = Global.IsInGame();
		try
		{
			// The top quality has bloom in game and in the front end; the developer menu then turns the game's off.
			PerformanceManager.UserQualityLevel = EUserVisualQualityLevels.SuperHigh;
			PerformanceManager.ApplyPerformanceSettings();
			PerformanceManager.SetBloomEnabled(false);
			Global.SetInGame(false);
			GameObject camera = new GameObject("camera");
			PTMultiPostFX postFX = camera.AddComponent<PTMultiPostFX>();
			camera.AddComponent<PostEffectEnabler>();

			EnginePlayer.RunFrames(2);
			Assert.True(postFX.IsPermitted(PTPostFX.Bloom));
		}
		finally
		{
			PerformanceManager.UserQualityLevel = eOldQuality;
			PerformanceManager.ApplyPerformanceSettings();
			Global.SetInGame(bOldInGame);
		}
	}

	// A unit's keyframe animator with one two-second clip of four baked frames.
	static PTKeyframeAnim MakeKeyframeUnit(bool bLooping, out PTKeyframeAnimClip clip, out Mesh[] frames, out MeshFilter filter)
	{
		clip = ScriptableObject.CreateInstance<PTKeyframeAnimClip>();
		frames = new Mesh[4];
		for (int i = 0; i < frames.Length; i++)
		{
			frames[i] = new Mesh();
			clip.AddKeyframe(frames[i]);
		}
		clip.SetDuration(2f);
		clip.SetLooping(bLooping);
		GameObject go = new GameObject("unit");
		filter = go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		PTKeyframeAnim anim = go.AddComponent<PTKeyframeAnim>();
		anim.m_AnimSet = ScriptableObject.CreateInstance<PTKeyframeAnimSet>();
		anim.m_AnimSet.Clips = new PTKeyframeAnimClip[] { clip };
		return anim;
	}

	[Fact]
	public void KeyframeClipPlayedBackwardsStartsOnItsLastFrameAndEndsOnItsFirst()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.5f;
		// Played once.
		PTKeyframeAnimClip clip;
		Mesh[] frames;
		MeshFilter filter;
		PTKeyframeAnim anim = MakeKeyframeUnit(false, out clip, out frames, out filter);

		anim.Play(0, true);
		Assert.Same(frames[3], filter.sharedMesh);
		// A second back: half way through, on the third frame.
		EnginePlayer.RunFrames(2);
		Assert.Same(frames[2], filter.sharedMesh);
		EnginePlayer.RunFrames(2);
		Assert.Same(frames[0], filter.sharedMesh);
		Assert.False(anim.IsPlaying());
	}

	[Fact]
	public void LoopingKeyframeClipPlayedBackwardsWrapsFromItsFirstFrameToItsLast()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.5f;
		PTKeyframeAnimClip clip;
		Mesh[] frames;
		MeshFilter filter;
		PTKeyframeAnim anim = MakeKeyframeUnit(true, out clip, out frames, out filter);

		anim.Play(0, true);
		// Two seconds back reach the clip's start; half a second more is on its last frame again.
		EnginePlayer.RunFrames(5);
		Assert.Equal(0, EnginePlayer.ExceptionCount);
		Assert.Same(frames[3], filter.sharedMesh);
		Assert.True(anim.IsPlaying());
	}

	[Fact]
	public void KeyframeFootstepSoundsOncePerStepAndAgainWhenTheClipStartsAgain()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.125f;
		// A footstep sound longer than the walk, so each one played takes a source of its own.
		GameObject audioObject = new GameObject("audio");
		audioObject.SetActive(false);
		PTAudio audio = audioObject.AddComponent<PTAudio>();
		PTSoundEffect step = new PTSoundEffect();
		step.ID = "Step";
		step.Sounds = new AudioClip[] { new AudioClip { length = 10f } };
		audio.m_Sounds.Add(step);
		audioObject.SetActive(true);
		PTKeyframeAnimClip clip;
		Mesh[] frames;
		MeshFilter filter;
		PTKeyframeAnim anim = MakeKeyframeUnit(true, out clip, out frames, out filter);
		anim.m_FootstepAudioID = "Step";
		// Steps on the first and third of the four half-second frames.
		typeof(PTKeyframeAnimClip).GetField("FootstepFrames", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(clip, new bool[] { true, false, true, false });

		anim.Play(0);
		EnginePlayer.RunFrames(3);
		Assert.Equal(1, audioObject.transform.childCount);
		anim.Play(0);
		Assert.Equal(2, audioObject.transform.childCount);
		// A second on: four render frames on the third frame.
		EnginePlayer.RunFrames(11);
		Assert.Same(frames[2], filter.sharedMesh);
		Assert.Equal(3, audioObject.transform.childCount);
	}

	[Fact]
	public void CooldownRefillsOneChargeACycleAndSaysWhenFull()
	{
		EnginePlayer.Reset();
		PlayerCooldown ammo = new PlayerCooldown();
		ammo.Init(3, 2f);
		int iReady = 0;
		ammo.Callback = () => iReady++;

		ammo.ConsumeCharge();
		ammo.ConsumeCharge();
		Assert.Equal(1, ammo.GetNumCharges());
		// The first tick arms the timer; a cycle of 2 s then refills one charge.
		ammo.Process(0.5f);
		for (int i = 0; i < 4; i++) ammo.Process(0.5f);
		Assert.Equal(2, ammo.GetNumCharges());
		Assert.Equal(0, iReady);
		for (int i = 0; i < 4; i++) ammo.Process(0.5f);
		Assert.Equal(3, ammo.GetNumCharges());
		Assert.Equal(1, iReady);
		for (int i = 0; i < 8; i++) ammo.Process(0.5f);
		Assert.Equal(3, ammo.GetNumCharges());
		Assert.Equal(1, iReady);

		// Not recharging (an overheated gun, say): nothing comes back.
		ammo.ConsumeCharges(5);
		Assert.Equal(0, ammo.GetNumCharges());
		for (int i = 0; i < 8; i++) ammo.Process(0.5f, false, true);
		Assert.Equal(0, ammo.GetNumCharges());
		Assert.True(ammo.IsOverheated);
	}

	// A baked path as a level stores it: along x, then turning to z; 5 units up.
	static GameSpline MakePath()
	{
		GameObject go = new GameObject("path");
		go.SetActive(false);
		GameSpline spline = go.AddComponent<GameSpline>();
		JsonUtility.FromJsonOverwrite("{\"m_fLength\":14,\"m_sSplineID\":\"Test\",\"m_iSubdivSteps\":1,\"m_aPoints\":[" +
			"{\"m_vPos\":{\"x\":0,\"y\":0,\"z\":0},\"m_vDir\":{\"x\":1,\"y\":0,\"z\":0},\"m_fDistance\":0,\"m_iControlPoint\":0}," +
			"{\"m_vPos\":{\"x\":10,\"y\":0,\"z\":0},\"m_vDir\":{\"x\":1,\"y\":0,\"z\":0},\"m_fDistance\":10,\"m_iControlPoint\":1}," +
			"{\"m_vPos\":{\"x\":10,\"y\":0,\"z\":4},\"m_vDir\":{\"x\":0,\"y\":0,\"z\":1},\"m_fDistance\":14,\"m_iControlPoint\":2}]}", spline);
		go.transform.position = new Vector3(0f, 5f, 0f);
		go.SetActive(true);
		return spline;
	}

	[Fact]
	public void SplineSampleInterpolatesBakedPointsAndExtendsPastTheEnds()
	{
		EnginePlayer.Reset();
		GameSpline spline = MakePath();
		Assert.Same(spline, GameSpline.SplinesList["Test"]);

		Assert.Equal(0f, (spline.SampleAtDistance(4f).vPos - new Vector3(4f, 5f, 0f)).magnitude, 4);
		GameSplineSample turning = spline.SampleAtDistance(11f);
		Assert.Equal(0f, (turning.vPos - new Vector3(10f, 5f, 1f)).magnitude, 4);
		Assert.Equal(0f, (turning.vDir - new Vector3(0.75f, 0f, 0.25f)).magnitude, 4);
		// Past the end it goes on straight along the last direction; before the start, back along the first.
		Assert.Equal(0f, (spline.SampleAtDistance(16f).vPos - new Vector3(10f, 5f, 6f)).magnitude, 4);
		Assert.Equal(0f, (spline.SampleAtDistance(-2f).vPos - new Vector3(-2f, 5f, 0f)).magnitude, 4);
		Assert.Equal(1, spline.FindPointByDistance(12f));
		Assert.Equal(2, spline.ControlPointToRealPoint(7));
		GameSpline.ClearSplines();
	}

	[Fact]
	public void SplineTrackerFollowsProgressAndKeepsTheFurthestPointPassed()
	{
		EnginePlayer.Reset();
		GameSpline spline = MakePath();
		GameSplineTracker tracker = new GameSplineTracker();
		tracker.Init(spline);

		tracker.Update(new Vector3(4f, 5f, 0.5f));
		Assert.True(tracker.IsDistanceValid());
		Assert.Equal(4f, tracker.GetDistance(), 3);
		Assert.Equal(0, tracker.GetFurthestControlPointPassed());

		// Round the corner, then back: the distance follows, what was passed stays passed.
		tracker.Update(new Vector3(10.5f, 5f, 2f));
		Assert.Equal(10.8f, tracker.GetDistance(), 3);
		Assert.Equal(1, tracker.GetFurthestControlPointPassed());
		tracker.Update(new Vector3(3f, 5f, 0f));
		Assert.Equal(3f, tracker.GetDistance(), 3);
		Assert.Equal(1, tracker.GetFurthestControlPointPassed());
		Assert.False(tracker.EndReached());

		// Jumping past the end counts the whole path as passed.
		tracker.Update(new Vector3(10.5f, 5f, 7f));
		Assert.Equal(17f, tracker.GetDistance(), 3);
		Assert.True(tracker.EndReached());
		GameSpline.ClearSplines();
	}

	[Fact]
	public void TracerWithoutAnAttackFliesToItsTargetThenGoes()
	{
		EnginePlayer.Reset();
		MakeLevelInput();
		AttackableObject gunner = MakeUnit("gunner", Vector3.zero, 100f);
		GameObject mgr = new GameObject("bullets");
		BulletManager bullets = mgr.AddComponent<BulletManager>();
		BulletDef tracer = ScriptableObject.CreateInstance<BulletDef>();
		tracer.Speed = 20f;
		tracer.Length = 4f;
		tracer.Width = 0.1f;
		// Everything in view: planes facing inwards from 1000 units out.
		Plane[] view = new Plane[6];
		Vector3[] normals = { Vector3.right, -Vector3.right, Vector3.up, -Vector3.up, Vector3.forward, -Vector3.forward };
		for (int i = 0; i < 6; i++) view[i] = new Plane(normals[i], 1000f);

		Bullet bullet = new Bullet();
		bullet.Launch(bullets, tracer, Vector3.zero, new Vector3(0f, 0f, 10f), gunner, FactionType.Ork);
		// 1 unit a step: alive for the 10 units to its target, marked on the step past it, gone on the next.
		for (int i = 0; i < 11; i++)
		{
			Assert.False(bullet.Update(0.05f, view));
		}
		Assert.True(bullet.Update(0.05f, view));
	}

	[Fact]
	public void BulletOutOfViewGoesAfterAFifthOfASecond()
	{
		EnginePlayer.Reset();
		MakeLevelInput();
		AttackableObject gunner = MakeUnit("gunner", Vector3.zero, 100f);
		BulletManager bullets = new GameObject("bullets").AddComponent<BulletManager>();
		BulletDef tracer = ScriptableObject.CreateInstance<BulletDef>();
		tracer.Speed = 20f;
		// Nothing in view: a plane everything is behind.
		Plane[] view = new Plane[6];
		for (int i = 0; i < 6; i++) view[i] = new Plane(Vector3.up, -1000f);

		Bullet bullet = new Bullet();
		bullet.Launch(bullets, tracer, Vector3.zero, new Vector3(0f, 0f, 100f), gunner, FactionType.Ork);
		for (int i = 0; i < 3; i++)
		{
			Assert.False(bullet.Update(0.06f, view));
		}
		// Past 0.2 s out of view on the fourth step: marked, then gone.
		Assert.False(bullet.Update(0.06f, view));
		Assert.True(bullet.Update(0.06f, view));
	}

	[Fact]
	public void ShieldTapBlocksThatAttackForEightSecondsAndUsesACharge()
	{
		EnginePlayer.Reset();
		MakeLevelInput();
		EnginePlayer.FrameTime = 0.5f;
		// The equipped shield's charges and reload (ms), which the knight's item gives it.
		ItemStats stats = GameData.GetInstance().GetActiveKnightState().GetEquippedItem(ItemSlot.Shield).GetStats();
		stats.m_fWeaponCapacity = 2f;
		stats.m_fReloadRate = 3000f;
		PlayerShield shield = new GameObject("shield").AddComponent<PlayerShield>();
		PlayerCooldown charges = shield.GetCooldown();
		Assert.Equal(2, charges.GetNumCharges());

		shield.BlockNPCAttackID(7);
		shield.BlockNPCAttackID(9);
		Assert.Equal(0, charges.GetNumCharges());
		Assert.True(shield.IsOnCooldown());
		// No charge left: this tap blocks nothing.
		shield.BlockNPCAttackID(8);
		Assert.True(shield.IsAttackBlocked(7));
		Assert.False(shield.IsAttackBlocked(8));

		// A charge back after its 3 s reload (plus the frame that starts it); the taps last 8 s.
		EnginePlayer.RunFrames(7);
		Assert.Equal(1, charges.GetNumCharges());
		EnginePlayer.RunFrames(8);
		Assert.True(shield.IsAttackBlocked(7));
		EnginePlayer.RunFrames(1);
		Assert.False(shield.IsAttackBlocked(7));
	}

	// In a mission, RS02 cleared and the carapace weapon's tutorial not yet shown, hits from a unit no
	// longer in the level (its shot outlived it) show no tutorial and leave none behind.
	[Fact]
	public void HitsFromAUnitGoneLeaveNoCarapaceTutorialBehind()
	{
		HostRun.FromHome(log =>
		{
			HostRun.Played("RS01", "RS02");
			HostRun.Act(log, "UIActions.GoToScreen CampaignMap", "UICampaignMissionButton.SelectThisMission", "UIActions_Missions.EnterMission", "LoadingScreenContent.ContinueButtonPressed");
			Player player = Game.GetInstance().GetPlayer();
			// The tutorial's prefab, which the host's player lacks.
			GameObject prefab = new GameObject("carapace tutorial");
			prefab.AddComponent<WeaponTutorial>();
			typeof(Player).GetField("m_dynamicCarapaceTutorialPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(player, prefab);

			for (int i = 0; i < 2; i++)
			{
				AttackInfo atk = new AttackInfo(AttackType.Stubber, AttackSource.Enemy, 1f, "gone");
				atk.SourceFaction = FactionType.Chaos;
				player.OnAttacked(atk);
			}
			// Only the prefab itself.
			Assert.Single(Object.FindObjectsOfType<WeaponTutorial>());
			Assert.True(EnginePlayer.ExceptionCount == 0, log.ToString());
		});
	}

	[Fact]
	public void LightingHelperStartsInGameLightingAndSwitchesToEachBakeSetUp()
	{
		EnginePlayer.Reset();
		GameObject scene = new GameObject("lighting");
		scene.SetActive(false);
		PTLightingHelper helper = scene.AddComponent<PTLightingHelper>();
		helper.m_gameLight = new GameObject("sun");
		helper.m_gameLight.AddComponent<Light>();
		helper.m_bakedLights = new GameObject("baked");
		helper.m_excludeFromLightmapBake = new GameObject("dynamicProps");
		helper.m_excludeFromLightprobeBake = new GameObject("bigRocks");
		scene.SetActive(true);

		Assert.Equal(PTLightingHelperMode.Game, helper.GetMode());
		Assert.True(helper.m_gameLight.activeSelf);
		Assert.False(helper.m_bakedLights.activeSelf);
		Assert.Equal(0.35f, helper.m_gameLight.GetComponent<Light>().shadowStrength, 3);

		helper.SetMode(PTLightingHelperMode.BakeProbes);
		Assert.Equal(PTLightingHelperMode.BakeProbes, helper.GetMode());
		Assert.False(helper.m_gameLight.activeSelf);
		Assert.False(helper.m_excludeFromLightprobeBake.activeSelf);

		helper.SetMode(PTLightingHelperMode.BakeLightmaps);
		Assert.Equal(PTLightingHelperMode.BakeLightmaps, helper.GetMode());
		Assert.True(helper.m_excludeFromLightprobeBake.activeSelf);
		Assert.False(helper.m_excludeFromLightmapBake.activeSelf);
	}

	[Fact]
	public void LobbedShotLandsWhereAMovingTargetWillBe()
	{
		Vector3 vFrom = new Vector3(0f, 2f, 0f);
		Vector3 vAt = new Vector3(20f, 0f, 0f);
		Vector3 vTargetVel = new Vector3(0f, 0f, 3f);
		float fTime;
		Vector3 v = Projectile.GetVelocityForShot(vFrom, vAt, vTargetVel, 10f, 1f, 5f, 0.1f, out fTime);

		// Flown under gravity for the flight time it gives, the shot meets the target (aimed 1 up) there.
		Vector3 vLanding = vFrom + v * fTime + 0.5f * new Vector3(0f, -10f, 0f) * fTime * fTime;
		Vector3 vTargetThen = vAt + new Vector3(0f, 1f, 0f) + vTargetVel * fTime;
		Assert.Equal(0f, (vLanding - vTargetThen).magnitude, 3);
		// Its peak is the base height plus a tenth of the range above the start.
		Assert.Equal(7f, v.y * v.y / 20f, 3);
	}

	[Fact]
	public void CamerasBlendInAndOutOverTheirBlendTimeAndSnapWithNone()
	{
		EnginePlayer.Reset();
		CameraBase gun = new GameObject("gunCam").AddComponent<CameraBase>();
		CameraBase game = new GameObject("gameCam").AddComponent<CameraBase>();
		gun.SetActive(false, 0f);
		game.SetActive(true, 0f);
		Assert.Equal(0f, gun.GetBlendWeight());
		Assert.Equal(1f, game.GetBlendWeight());

		// Over to the gun camera in half a second.
		gun.SetActive(true, 0.5f);
		game.SetActive(false, 0.5f);
		for (int i = 0; i < 2; i++)
		{
			gun.UpdateBlendWeight(0.125f);
			game.UpdateBlendWeight(0.125f);
		}
		Assert.Equal(0.5f, gun.GetBlendWeight(), 4);
		Assert.Equal(0.5f, game.GetBlendWeight(), 4);
		for (int i = 0; i < 4; i++)
		{
			gun.UpdateBlendWeight(0.125f);
			game.UpdateBlendWeight(0.125f);
		}
		Assert.Equal(1f, gun.GetBlendWeight());
		Assert.Equal(0f, game.GetBlendWeight());
		Assert.True(gun.IsActive());
	}

	[Fact]
	public void MuzzleFlashFadesOverItsLengthThenPutsItselfAway()
	{
		EnginePlayer.Reset();
		EnginePlayer.FrameTime = 0.25f;
		GameObject go = new GameObject("muzzle");
		go.SetActive(false);
		MuzzleFlash flash = go.AddComponent<MuzzleFlash>();
		flash.MuzzleFlashParticles = new ParticleSystem[0];
		GameObject mesh = new GameObject("flashMesh");
		mesh.transform.SetParent(go.transform);
		flash.MuzzleFlashMesh = mesh.AddComponent<MeshRenderer>();
		flash.MuzzleFlashMesh.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
		flash.MuzzleFlashLight = go.AddComponent<PTPointLight>();
		flash.MuzzleFlashLight.LightData.fIntensity = 2f;
		go.SetActive(true);
		flash.Init();

		flash.Play();
		EnginePlayer.RunFrames(1);
		// A quarter of the default second gone.
		Assert.Equal(1.5f, flash.MuzzleFlashLight.LightData.fIntensity, 3);
		Assert.True(flash.MuzzleFlashMesh.material.color.a < 1f);
		EnginePlayer.RunFrames(3);
		Assert.True(go.activeSelf);
		Assert.Equal(0f, flash.MuzzleFlashLight.LightData.fIntensity, 3);
		EnginePlayer.RunFrames(1);
		Assert.False(go.activeSelf);
		Assert.False(flash.MuzzleFlashLight.enabled);

		// Played again, it is back on.
		flash.Play();
		Assert.True(go.activeSelf);
		Assert.Equal(1f, flash.MuzzleFlashMesh.material.color.a, 3);
	}

	[Fact]
	public void MissileFromThePoolFliesAtItsTargetAndGoesBackAfterItsFlightTime()
	{
		EnginePlayer.Reset();
		MakeLevelInput();
		EnginePlayer.FrameTime = 0.1f;
		PTPoolManager.Init();
		AttackableObject launcher = MakeUnit("launcher", Vector3.zero, 100f);
		Camera view = new GameObject("camera").AddComponent<Camera>();
		view.transform.position = new Vector3(0f, 5f, -20f);

		// A missile as its prefab holds it: smoke, a body and its attack.
		GameObject prefab = new GameObject("Missile");
		prefab.SetActive(false);
		ProjectileMissile missilePrefab = prefab.AddComponent<ProjectileMissile>();
		missilePrefab.SmokeParticles = prefab.AddComponent<ParticleSystem>();
		GameObject body = new GameObject("body");
		body.transform.SetParent(prefab.transform);
		missilePrefab.MainRenderer = body.AddComponent<MeshRenderer>();
		missilePrefab.AttackDef = ScriptableObject.CreateInstance<AttackDef>();
		missilePrefab.AttackDef.Source = AttackSource.Enemy;
		missilePrefab.AttackDef.Damage = 5f;
		missilePrefab.BaseSpeed = 10f;
		missilePrefab.PathType = ProjectileMissile.EPathType.Straight;
		missilePrefab.SpinRate = 0f;
		missilePrefab.m_TrailSounds = new AudioClip[0];

		GameObject missile = PTPoolManager.AllocFromPool(prefab, PTPoolManager.EObjectType.Projectile);
		ProjectileMissile flight = missile.GetComponent<ProjectileMissile>();
		flight.Launch(Vector3.zero, new Vector3(0f, 0f, 30.5f), Vector3.zero, launcher, Vector3.zero, FactionType.Ork);
		EnginePlayer.RunFrames(10);
		Assert.Equal(0f, (missile.transform.position - new Vector3(0f, 0f, 10f)).magnitude, 3);
		Assert.True(flight.MainRenderer.enabled);

		// Nothing to hit here: on past its target, then put away after 3 s of flight and a fifth of a second more.
		EnginePlayer.RunFrames(21);
		Assert.Equal(0f, (missile.transform.position - new Vector3(0f, 0f, 31f)).magnitude, 3);
		Assert.False(flight.MainRenderer.enabled);
		Assert.True(missile.activeSelf);
		EnginePlayer.RunFrames(3);
		Assert.False(missile.activeSelf);
		Assert.Same(missile, PTPoolManager.AllocFromPool(prefab, PTPoolManager.EObjectType.Projectile));
	}
}

