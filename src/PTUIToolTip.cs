/*
 * Pops up a tooltip by tweening its scale up from zero with an ease-in. Show lets a subclass place
 * and fill it through SetUpPositionAndText, sizes the background or the arrows to the text, and
 * makes this the most recent tooltip in a shared static. Update then hides any other active
 * tooltip unless that one opts out, and hides this one on a mouse click. Hide reverses the tween
 * and deactivates only once the scale is already zero.
 */
using UnityEngine;


public class PTUIToolTip : MonoBehaviour
{
    private const float Margin = 65f;
    private const float MinTextSize = 120.0f;

    [SerializeField] protected PTTextMeshPro m_text;
    [SerializeField] private RectTransform m_rt;
    [SerializeField] private RectTransform m_rtLeft;
    [SerializeField] private RectTransform m_rtRight;
    [SerializeField] protected bool m_onlyShowWhenNotInteractable = false;
    [SerializeField] protected bool m_showOnAwake = false;
    [SerializeField] protected bool m_dontCloseOthers = false;

    protected bool m_resizeHorizontally = false;

    private bool m_justActivated = false;
    private PTValueTweener m_tweener;
    private float m_xScale;
    private float m_yScale;
    private bool m_initialised = false;
    private static PTUIToolTip s_last = null;

    private void Awake()
    {
        if(!m_initialised)
        {
            Init();
        }
    }

    private void Init()
    {
        m_initialised = true;

        m_tweener = new PTValueTweener(5.0f, false, false);
        m_rt = gameObject.GetComponent<RectTransform>();

        // Store the directionality of our scaling
        Vector3 scale = gameObject.transform.localScale;
        // Only the signs are kept, so UpdateScale can animate the size from 0 to 1 while keeping a
        // mirrored (negative) scale.
        m_xScale = Mathf.Sign(scale.x);
        m_yScale = Mathf.Sign(scale.y);

        // Determine whether we scale vertically or horizontally based on our rotation
        float zRotationMagnitude = Mathf.Abs(gameObject.transform.localRotation.eulerAngles.z);
        // A tooltip turned within a degree of 90 or 270 lies sideways, so the arrows are resized
        // instead of the background.
        if((zRotationMagnitude > 89f && zRotationMagnitude < 91f) ||
           (zRotationMagnitude > 269 && zRotationMagnitude < 271))
        {
            m_resizeHorizontally = true;
        }
    }

    private void Start()
    {
        if(m_showOnAwake)
        {
            Show(false);
        }
    }

    // Setup and layout the tooltip
    // Return false to abort if there is nothing to show
    public bool Show(bool buttonInteractable)
    {
        // We can't assume that Awake has been called yet (Unity bug)
        if(!m_initialised)
        {
            Init();
        }

        // Only display when not interactable
        if(buttonInteractable == true && m_onlyShowWhenNotInteractable == true)
        {
            // Show returns true when nothing is shown, whether skipped here or declined by
            // SetUpPositionAndText, and returns false once the tooltip is displayed.
            return true;
        }

        if(SetUpPositionAndText())
        {
            gameObject.SetActive(true);
            s_last = this;

            AdjustSizeToFitText();
            UpdateScale(0.0f);

            // Update skips the click-to-hide check once after Show and then clears this flag.
            m_justActivated = true;
            m_tweener.Forward();
            return false;
        }

        return true;
    }

    private void Update()
    {
        if(gameObject.activeSelf)
        {
            if(this != s_last && m_dontCloseOthers == false)
            {
                // Another tooltip has taken s_last, so this one closes unless m_dontCloseOthers is
                // set.
                Hide();
            }
            else if(Input.GetMouseButtonDown(0) == true && m_justActivated == false)
            {
                Hide();
            }

            m_tweener.Update(true);
            float value = PTMath.EaseIn(m_tweener.GetValue());
            UpdateScale(value);

            m_justActivated = false;
        }
    }

    private void UpdateScale(float scaleValue)
    {
        Vector3 scale = gameObject.transform.localScale;
        scale = new Vector3(m_xScale * scaleValue, m_yScale * scaleValue, 1.0f);
        gameObject.transform.localScale = scale;
    }

    public void Hide()
    {
        // Don't allow this to get into a weird state
        if(m_tweener.GetValue() == 0.0f)
        {
            // At zero scale the tooltip deactivates at once. Otherwise the object stays active
            // while the tween runs backwards.
            m_tweener.Reset();
            gameObject.SetActive(false);
            return;
        }

        m_tweener.Backward();
    }

    // To be overridden
    public virtual bool SetUpPositionAndText()
    {
        // The default shows the tooltip unchanged; an override returning false makes Show return
        // true without showing anything.
        return true;
    }

    private void AdjustSizeToFitText()
    {
        m_text.ForceMeshUpdate();

        // Adjust sizing of the arrow based on the text size
        if(m_resizeHorizontally == true)
        {
            Bounds textBounds = m_text.bounds;
            Vector3 textBoundsSize = textBounds.size;

            // Example: text 100 high gives 165, while text 40 high falls to the 120 minimum.
            float textSize = Mathf.Max(textBoundsSize.y + Margin, MinTextSize);

            // Scale the triggering tooltips size ( arrow )
            Vector2 leftArrowSize = m_rtLeft.sizeDelta;
            Vector2 rightArrowSize = m_rtRight.sizeDelta;
            // Each arrow keeps its share of the combined widths. Arrows of 20 around a 160 body
            // give ratios of 0.1, so a textSize of 165 makes each arrow 16.5; the body's own size
            // is not changed here.
            float totalHeight = leftArrowSize.x + m_rt.sizeDelta.x + rightArrowSize.x;
            float leftRatio = leftArrowSize.x / totalHeight;
            float rightRatio = rightArrowSize.x / totalHeight;
            leftArrowSize.x = leftRatio * textSize;
            rightArrowSize.x = rightRatio * textSize;

            m_rtLeft.sizeDelta = leftArrowSize;
            m_rtRight.sizeDelta = rightArrowSize;
        }
        else
        {
            // Scale only the tooltip background to fit, not the arrow
            float textSize = Mathf.Max(m_text.bounds.size.y + Margin, MinTextSize);

            Vector2 size = m_rt.sizeDelta;
            size.y = textSize;
            m_rt.sizeDelta = size;
        }
    }
}
