/*
 * Resizes a list object's children to a needed count: existing children are reused and activated,
 * missing ones are cloned from the template, and children past the count are destroyed and hidden.
 */
using UnityEngine;

public class PTUIObjectListHelper
{
    public static void RepopulateObjectList(int numObjectsNeeded, GameObject templateObject, GameObject listObject)
    {
        int numDisplayItems = listObject.transform.childCount;
        int i = 0;

        GameObject displayItemObj = null;
        for (; i < numObjectsNeeded; ++i)
        {
            // Create a display item if we don't have enough
            if (i < numDisplayItems)
            {
                displayItemObj = listObject.transform.GetChild(i).gameObject;
            }
            else
            {
                displayItemObj = GameObject.Instantiate(templateObject.gameObject) as GameObject;
                displayItemObj.transform.SetParent(listObject.transform, false);
            }

            displayItemObj.SetActive(true);
        }

        // Example: with 5 children and 3 needed, children 0 to 2 are reused and 3 and 4 are
        // removed; with 7 needed, all 5 are reused and 2 are added.
        DepopulateItemList(templateObject, listObject, i);
    }

    public static void DepopulateItemList(GameObject templateObject, GameObject listObject, int startIndex = 0)
    {
        int numDisplayItems = listObject.transform.childCount;
        for (int i = startIndex; i < numDisplayItems; ++i)
        {
            GameObject displayItemObj = listObject.transform.GetChild(i).gameObject;
            // Destroy takes effect at the end of the frame, so child indices stay stable through
            // the loop, and SetActive hides each item at once, including a template kept as a
            // child.
            if (displayItemObj != templateObject) // Important: don't kill the template object
            {
                GameObject.Destroy(displayItemObj);
            }
            displayItemObj.SetActive(false);
        }
    }
}
