/*
 * Applies a UIStyle theme to the elements in a UIBinding. Each role's style goes to its list of
 * graphics, then the play-button and background sprites and the particle texture are swapped.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

public class UIStyleInitializer {

  private readonly UIBinding binding;
  public UIStyleInitializer(UIBinding binding) {
    this.binding = binding;
  }

  public void applyStyle(UIStyle styleBinding) {
    styleBinding.difficultyTStyle.applyStyle(binding.difficultyTStyleEl);
    styleBinding.highscoreTStyle.applyStyle(binding.highscoreTStyleEl);
    styleBinding.labelStyle.applyStyle(binding.labelStyleEl);
    styleBinding.scoreTStyle.applyStyle(binding.scoreTStyleEl);
    styleBinding.logoStyle.applyStyle(binding.logoStyleEl);
    styleBinding.buttonBackGroundStyle.applyStyle(binding.buttonBackGroundStyleEl);
    styleBinding.menuTitleStyle.applyStyle(binding.menuTitleStyleEl);
    styleBinding.leftArrowStyle.applyStyle(binding.leftArrowEl);
    styleBinding.rightArrowStyle.applyStyle(binding.rightArrowEl);

    binding.playAgainButton.sprite = styleBinding.playButton;
    binding.background.sprite = styleBinding.background;
    // Reading material gives the renderer its own material instance, so the texture change affects
    // only these particles.
    binding.backgroundParticles.GetComponent<Renderer>().material.SetTexture("_MainTex", styleBinding.backgroundParticles);
    // Buy buttons take the logo style, applied when the coin panel's list finishes loading.
    binding.coinPanel.onListLoaded.onComplete(items => {
      foreach (var item in items) {
        styleBinding.logoStyle.applyStyle(item.buyButton.GetComponent<Image>());
      }//Not ideal, but binding items are generated dynamically.
    });
  }
}
