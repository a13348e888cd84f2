/*
 * Declares a MonoBehaviour whose only method, RefMethods, has an empty body.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AOTGenericReferences : MonoBehaviour
{
	public void RefMethods()
	{
    }
}
