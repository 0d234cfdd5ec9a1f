/*
 * Republishes Unity's OnMouseDown message as an observable, pushing one unit value per click.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Vendor.LORVARELLib.Components.Forwarders {
  public class OnMouseDownForwarder : MonoBehaviour {
    readonly Subject<Unit> _onMouseDown = new Subject<Unit>();

    public IObservable<Unit> onMouseDown => _onMouseDown;
    void OnMouseDown() => _onMouseDown.push(F.unit);
  }
}
