/*
 * Drag-to-delete target. Start hides the lid, base and background. ShowTrashBin enables them,
 * scales the bin to full size and fades the background in. HideTrashBin closes the lid, fades out,
 * springs the bin down to 0.7 scale and disables the parts 0.1 s later. OpenLid and CloseLid tween
 * the lid between 25 degrees about z and zero, with IsOpen blocking repeated tweens.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class TrashBin : MonoBehaviour
{
	const float FADE_TIME = .2f;
	const float LID_ROTATION_SPEED = .2f;

	readonly Vector3 _binLidOpenDegree = new Vector3(0, 0, 25);
	private Image _binLid;
	private Image _binBase;

	private Image _trashbinBackground;
	private GameObject _bin;


     //Trashbin sound
      private AudioSource trashSound;



	public RectTransform rectTransform { get; private set; }
	public bool Shown { get; private set; }
	public bool IsOpen { get; private set; }

	void Start()
	{
          // Every part the other methods use is looked up here, so they need Start to have run
          // first.
          trashSound = GetComponent<AudioSource>();
          
          //Load stuff
		rectTransform = GetComponent<RectTransform>();
		_trashbinBackground = GetComponent<Image>();

		_binLid = transform.Find("Bin/Lid").GetComponent<Image>();
		_binBase = transform.Find("Bin/Base").GetComponent<Image>();
		_bin = transform.Find("Bin").gameObject;
		
		_binLid.enabled = false;
		_binBase.gameObject.SetActive(false);
		_trashbinBackground.enabled = false;
	}




	public void PlayTrashSound(){
        trashSound.Play();
    }

	public void OpenLid()
	{
		if (!IsOpen)
		{
			iTween.RotateTo(_binLid.gameObject, _binLidOpenDegree, LID_ROTATION_SPEED);
			IsOpen = true;
		}
	}

	public void CloseLid()
	{
		if (IsOpen)
		{
			iTween.RotateTo(_binLid.gameObject, Vector3.zero, LID_ROTATION_SPEED);
			IsOpen = false;
		}
	}

	public void ShowTrashBin()
	{
		// A hide still pending from HideTrashBin would disable the parts shown here.
		StopAllCoroutines();
		Shown = _binLid.enabled = _binBase.enabled = _trashbinBackground.enabled = true;
		_binBase.gameObject.SetActive(true);

		iTween.ScaleTo(_bin,Vector3.one,LID_ROTATION_SPEED);
		_trashbinBackground.CrossFadeAlpha(1, FADE_TIME, false);
	}

	public void HideTrashBin()
	{
		// Closing first resets the lid even when the bin is hidden while open.
		CloseLid();
		Shown = false;

		_trashbinBackground.CrossFadeAlpha(0, FADE_TIME, false);
		iTween.ScaleTo(_bin,iTween.Hash("scale", new Vector3(0.7f, 0.7f), "time", LID_ROTATION_SPEED, "easetype", iTween.EaseType.spring) );

		// The 0.1 s delay is shorter than the 0.2 s scale tween, so the parts vanish while it is
		// still running.
		StartCoroutine(HideTrashBinAfter(0.1f));
	}

	IEnumerator HideTrashBinAfter(float time)
	{
		yield return new WaitForSeconds(time);
		_binLid.enabled = false;
		_binBase.gameObject.SetActive(false);
		_trashbinBackground.enabled = false;
	}
}
