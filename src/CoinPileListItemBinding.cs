/*
 * Component holding the UI parts of one coin pile row, which BuyCoinsPanel fills in and wires up.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinPileListItemBinding : MonoBehaviour {
  public Text cointAmount;
  public Text description;
  public Text buttonText;
  public Image coinPile;
  public Button buyButton;
}
