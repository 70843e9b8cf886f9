/*
 * Spawns a burst of pooled currency icons that fly from a source point to the currency bar's
 * destination for that currency type. Two overloads turn a transform-relative offset or the mouse
 * position into a world point. The world-point overload converts both ends into the template
 * parent's space, staggers each icon's start or lifetime, and picks a spawn sound per icon. Awake
 * registers the singleton and hides the template, which is cloned from the pool for each icon.
 */
using UnityEngine;
using UnityEngine.UI;


public class UICurrencySpew : MonoBehaviour
{
    private static UICurrencySpew s_instance;
    public UICurrencySpewInstance m_template;
    public Transform m_root;
    private const int DEFAULT_SPEW_NUMBER = 12;

    public void Awake()
    {
        s_instance = this;
        m_template.gameObject.SetActive(false);
    }

    public static UICurrencySpew GetInstance()
    {
        return s_instance;
    }

    /// <summary>
    /// localOffset is in srcPos's local space, so it moves, rotates and scales with that transform.
    /// </summary>
    public void Spew(ECurrencyType type, Transform srcPos, Vector3 localOffset, bool instantaneous = false, int numberToSpew = DEFAULT_SPEW_NUMBER)
    {
        Vector3 worldFrom = srcPos.TransformPoint(localOffset);

        Spew(type, worldFrom, instantaneous, numberToSpew);
    }

    public void SpewAtMousePos(ECurrencyType type, bool instantaneous = false, int numberToSpew = DEFAULT_SPEW_NUMBER)
    {
        Vector3 worldFrom = PTUIScreenManager.GetMainCamera().ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));

        Spew(type, worldFrom, instantaneous, numberToSpew);
    }

    public void Spew(ECurrencyType type, Vector3 worldFrom, bool instantaneous = false, int numberToSpew = DEFAULT_SPEW_NUMBER)
    {
        Vector3 from = Vector3.zero;
        Vector3 to = new Vector3(600,600,0);

        // Both ends are flattened to z 0 in the template parent's space, which is the space each
        // icon is parented into below.
        from = m_template.transform.parent.InverseTransformPoint(worldFrom);
        from.z = 0f;

        Vector3 dst = UICurrencyBar.GetInstance().GetCurrencySpewDestination(type);
        to = m_template.transform.parent.InverseTransformPoint(dst);
        to.z = 0f;

        float delay = 0f;
        float life = 1f;
        for (int i = 0; i < numberToSpew; ++i)
        {
            GameObject go = PTPoolManager.AllocFromPool(m_template.gameObject);
            UICurrencySpewInstance ii = go.GetComponent<UICurrencySpewInstance>();
            // Passing false keeps the icon's local values rather than its world position; Init
            // then sets localPosition.
            ii.transform.SetParent(m_template.transform.parent, false);

            UICurrencySpewInstance.SpawnSound ss = UICurrencySpewInstance.SpawnSound.Regular2D;
            bool isLast = (i == numberToSpew-1);
            float audioPitch = 1f;
            if (instantaneous)
            {
                // An instantaneous burst is silent except for the last icon's heavy sound. A
                // staggered burst plays a regular sound per icon, with pitch rising by 1/30 per
                // icon (the 12th, i=11, is about 1.37), and the last icon plays the heavy sound.
                ss = isLast ? UICurrencySpewInstance.SpawnSound.Heavy3D : UICurrencySpewInstance.SpawnSound.None;                
            }
            else
            {
                ss = isLast ? UICurrencySpewInstance.SpawnSound.Heavy3D : UICurrencySpewInstance.SpawnSound.Regular2D;
                audioPitch = 1f + (i/30f);    // increase the pitch over time subtly
            }
            ii.Init(from, to, type, delay, life, ss, audioPitch);
            ii.gameObject.SetActive(true);
            // In a staggered burst, each icon starts 0.045 to 0.065 later than the previous one,
            // with the same life. In an instantaneous burst, all start together and each lives
            // that much longer than the previous, so they arrive one after another.
            float strag = UnityEngine.Random.Range(0.045f, 0.065f);
            delay += instantaneous ? 0f : strag;
            life += instantaneous ? strag : 0f;
        }
    }

    /// <summary>
    /// Destroys every child of m_root except the template.
    /// </summary>
    public void Reset()
    {
        for (int i = m_root.childCount-1; i>=0; i--)
        {
            GameObject go = m_root.GetChild(i).gameObject;
            if (go!=m_template.gameObject)
            {
                Destroy(go);
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        
    }
}
