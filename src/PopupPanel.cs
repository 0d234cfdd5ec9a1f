/*
 * Two-button popup: setup fills the title and button labels and stores one callback per button,
 * and Start wires each click to a lambda that reads the stored callback at click time, so later
 * setup calls take effect.
 */
using System;
using Code.Gameplay;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class PopupPanel : MonoBehaviour
{

	[Header("Texts")]
	public Text _title;
	public Text _leftText, _rightText;

	[Header("Buttons")]
	public Button left;
	public Button right;

	[Header("Panel")]
	public CanvasGroup panel;
    internal void Start()
    {
    	left.onClick.AddListener(() => _onLeft());
    	right.onClick.AddListener(() => _onRight());
    }

    Action _onLeft,_onRight;
    public void setup(string title,string leftText,string rightText,Action onLeft,Action onRight)
    {
    	_title.text = title;
    	_leftText.text = leftText;
    	_rightText.text = rightText;
    	_onLeft = onLeft;
    	_onRight = onRight;

	}



   
}
