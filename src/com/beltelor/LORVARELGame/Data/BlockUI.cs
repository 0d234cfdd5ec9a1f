namespace com.beltelor.LORVARELGame.Data {
  /// <summary>How UI input is blocked: the overlay, with or without a spinner.</summary>
  public struct BlockUI {
    public readonly bool showSpinner;
    public BlockUI(bool showSpinner) { this.showSpinner = showSpinner; }
  }
}
