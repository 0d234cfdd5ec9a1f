/*
 * Collects the scene's themeable UI references: the background sprite and particles, buttons,
 * graphic lists for each styling role that UIStyleInitializer styles together, and the coin panel
 * whose buy buttons are styled once loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBinding : MonoBehaviour {
  public SpriteRenderer background;
  public ParticleSystem backgroundParticles;
  public Image playAgainButton;
  public Image leftArrow;
  public Image rightArrow;

  public List<Graphic> logoStyleEl;
  public List<Graphic> difficultyTStyleEl;
  public List<Graphic> labelStyleEl;
  public List<Graphic> scoreTStyleEl;
  public List<Graphic> highscoreTStyleEl;
  public List<Graphic> buttonBackGroundStyleEl;
  public List<Graphic> menuTitleStyleEl;
  public List<Graphic> leftArrowEl;
  public List<Graphic> rightArrowEl;
  public BuyCoinsPanel coinPanel;
}
