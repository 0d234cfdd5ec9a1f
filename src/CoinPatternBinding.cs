/*
 * Scene component exposing an inspector-assigned list of Transform positions for a coin pattern.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinPatternBinding : MonoBehaviour {
  public List<Transform> positions;
}
