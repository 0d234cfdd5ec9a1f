/*
 * One visual theme: background and play-button sprites, a particle texture, and one graphic style
 * for each role that UIBinding lists.
 */
using Assets.Code.UI;
using UnityEngine;

public class UIStyle : MonoBehaviour {
  public Sprite background;
  public Sprite playButton;
  public Texture backgroundParticles;
  public GraphicStyle logoStyle;
  public GraphicStyle difficultyTStyle;
  public GraphicStyle labelStyle;
  public GraphicStyle scoreTStyle;
  public GraphicStyle highscoreTStyle;
  public GraphicStyle buttonBackGroundStyle;
  public GraphicStyle menuTitleStyle;
  public GraphicStyle leftArrowStyle;
  public GraphicStyle rightArrowStyle;
}
