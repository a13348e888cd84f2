/*
 * After a delay, fades this object's CanvasGroup with DOTween and then removes its bound bubble
 * message view model through 冒泡消息视图.Remove; with no CanvasGroup, the GameObject is destroyed
 * instead.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{

	public float second = .5f;

	public float endValue = .5f;

	public float delay = .5f;

	private void Awake()
	{

	}

	private void Start()
	{
        StartCoroutine(StartFade());
	}

	void OnComplete()
	{
		if (gameObject != null)
		{
			// The DataContext Source is cast directly, so it must be a 冒泡消息视图.MessageViewModel or
			// this throws.
			冒泡消息视图.Remove((冒泡消息视图.MessageViewModel)GetComponent<Peppermint.DataBinding.DataContext>().Source);
		}
	}

    private IEnumerator StartFade()
    {
        yield return new WaitForSeconds(delay);
        var canvasGroup = this.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            GameObject.Destroy(this.gameObject);
            yield break;
        }
        canvasGroup.DOFade(endValue, second).OnComplete(OnComplete);
    }
}
