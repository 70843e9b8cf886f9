/*
 * Animated pointer arrow for intervention prompts. Each frame the spike part spins at a fixed
 * rate, and a looping value tweener bobs the pointer up and down from its starting height. PointAt
 * and SetRotationAndOffset rotate the mask so the arrow faces a target.
 */
using UnityEngine;
using System;

public class InterventionArrow : MonoBehaviour
{
    [SerializeField]
    private GameObject m_spikes;
    [SerializeField]
    private GameObject m_mask;
    [SerializeField]
    private GameObject m_pointer;

    private PTValueTweener m_tweener;
    private float m_start;

    [SerializeField] private float m_pointerSpeed = 4;
    [SerializeField] private float m_spikeSpeed = 80;

    void Awake()
    {
        m_tweener = new PTValueTweener(m_pointerSpeed, true, true);
        m_tweener.Start();
        m_start = m_pointer.transform.localPosition.y;
    }

	void Update()
    {
        // Rotate works in degrees, so m_spikeSpeed is degrees per second of real time; the default
        // 80 gives 80°/s.
        float r = RealTime.deltaTime * m_spikeSpeed;
        m_spikes.transform.Rotate(Vector3.forward, r);

        m_tweener.Update(false);
        float val = m_tweener.GetValue();

        Vector3 pos = m_pointer.transform.localPosition;
        // Tween value times 30 is the bob height; a value of 0.5 puts the pointer 15 units above
        // its start.
        pos.y = m_start + val * 30;
        m_pointer.transform.localPosition = pos;
    }

    public void PointAt(Vector2 pointAt)
    {
        Vector3 vec = ((Vector3)pointAt) - transform.localPosition;
        vec.Normalize();
        // Uses atan2(x, -y), so a target straight below gives 0° and one to the right gives 90°,
        // turning the down-facing mask toward it.
        float angle = Mathf.Atan2(vec.x, -vec.y) * Mathf.Rad2Deg;
        m_mask.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public void SetPositionAndPointAt(Vector2 position, Vector2 pointAt)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.localPosition = position;

        PointAt(pointAt);
    }

    public void SetRotationAndOffset(Vector2 pointAt, float angle, float offset)
    {
        Quaternion quaternion = Quaternion.AngleAxis(angle, Vector3.forward);
        m_mask.transform.rotation = quaternion;
        Vector3 offsetRot = quaternion * Vector3.up;
        // Places the arrow offset units from pointAt along the rotated up vector; at angle 0 it
        // sits directly above and points down at it.
        transform.localPosition = new Vector3(pointAt.x + offsetRot.x * offset, pointAt.y + offsetRot.y * offset, 0);
    }
}
