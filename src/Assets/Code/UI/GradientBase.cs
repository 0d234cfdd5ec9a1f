/*
 * Base UI mesh effect that gives subclasses the graphic's triangle vertices through
 * ModifyVertices, then rebuilds the mesh from the edited list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Smooth.Pools;

namespace Assets.Code.UI {
  public class GradientBase : BaseMeshEffect {
    public virtual void ModifyVertices(List<UIVertex> vertexList) { }

    public override void ModifyMesh(VertexHelper vh) {
      if (!IsActive()) return;

      // The pooled list is released after rebuilding, so overrides must not keep it.
      List<UIVertex> vertexList = ListPool<UIVertex>.Instance.Borrow();
      vh.GetUIVertexStream(vertexList);
      ModifyVertices(vertexList);
      vh.Clear();
      vh.AddUIVertexTriangleStream(vertexList);
      ListPool<UIVertex>.Instance.Release(vertexList);
    }
  }
}
