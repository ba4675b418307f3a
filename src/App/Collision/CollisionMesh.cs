using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using Elder.Core.Graphic;

namespace App.Collision {
  /// <summary>
  /// Collision mesh for world geometry. Model parts are collected into shared vertex and face
  /// lists, then sorted into an octree used for sphere queries.
  /// </summary>
  internal class CollisionMesh {
    private struct CollisionNode {
      public int[] childIndices;
      public int[] faceIndices;
      public BoundingBox bounds;
    }

    private class TempNode {
      public int octant;
      public List<int> childIndices = new List<int>();
      public List<int> faceIndices = new List<int>();
      public BoundingBox bounds;
    }

    private enum Splitter {
      None = 0,
      X = 1,
      Y = 2,
      XY = 3,
      Z = 4,
      XZ = 5,
      YZ = 6,
      XYZ = 7
    }

    BoundingBox BoundExtent;
    BoundingBox[] FaceExtents;
    int[] NodeQueue;
    CollisionNode[] BoundTree;
    List<Vector3> BoundVertices = new List<Vector3>();
    List<Quad> BoundFaces = new List<Quad>();
    List<Material> BoundMaterials = new List<Material>();

    public List<Material> GetMaterials() {
      return BoundMaterials;
    }

    public void SetMaterials(List<Material> value) {
      BoundMaterials = value;
    }

    public List<Vector3> GetVertices() {
      return BoundVertices;
    }

    public void SetVertices(List<Vector3> value) {
      BoundVertices = value;
    }

    public void AddModel(Model model) {
      AddModel(model, Matrix.Identity);
    }

    public void AddModel(Model model, Matrix xForm) {
      var bones = new Matrix[model.Bones.Count];
      // This overwrites the root bone transform of the model passed in, so the change stays on the
      // model after the call.
      model.Root.Transform = xForm;

      model.CopyAbsoluteBoneTransformsTo(bones);
      for (int i = 0; i < model.Meshes.Count(); i++) {
        AddMesh(model.Meshes[i], bones[model.Meshes[i].ParentBone.Index]);
      }
    }

    private void AddMesh(ModelMesh mesh, Matrix xForm) {
      for (int i = 0; i < mesh.MeshParts.Count(); i++) {
        ModelMeshPart part = mesh.MeshParts[i];
        Material mat = (Material)part.Tag;

        // Parts flagged NoCollision add no vertices, faces or material.
        if ((mat.Flags & MaterialFlags.NoCollision) != 0) {
          continue;
        }

        // Vertices from every part go into one list, so this part's indices must be shifted past
        // the vertices already added.
        int IndexOffset = BoundVertices.Count;

        Vector3[] vertices = new Vector3[part.NumVertices];
        mesh.VertexBuffer.GetData(
            part.StreamOffset 
              + part.BaseVertex * part.VertexStride, 
            vertices,
            0, 
            part.NumVertices, 
            part.VertexStride);

        for (int j = 0; j < vertices.Length; j++) {
          Vector3.Transform(
              ref vertices[j], ref xForm, out vertices[j]);
        }

        BoundVertices.AddRange(vertices);

        // Each part adds its own material entry, even if the same Material was added before. Faces
        // refer to it by this index.
        BoundMaterials.Add(mat);
        int materialIndex = BoundMaterials.Count - 1;

        Quad[] faceArray = new Quad[part.PrimitiveCount];
        if (mesh.IndexBuffer.IndexElementSize != IndexElementSize.SixteenBits) {
          var indexArray = new int[part.PrimitiveCount*3];
          mesh.IndexBuffer.GetData(
              part.StartIndex * 4, 
              indexArray, 
              0, 
              part.PrimitiveCount * 3);
          for (int j = 0; j < faceArray.Length; j++) {
            // Indices are stored in reverse order (third, second, first), which flips the
            // triangle's winding. IndexOffset rebases part-local indices onto the shared
            // BoundVertices list.
            faceArray[j] = 
              new Quad(
                indexArray[j * 3 + 2] + IndexOffset, 
                indexArray[j * 3 + 1] + IndexOffset, 
                indexArray[j * 3] + IndexOffset, materialIndex);
          }
        } else {
          var indexArray = new UInt16[part.PrimitiveCount * 3];
          mesh.IndexBuffer.GetData(
              part.StartIndex * 2, 
              indexArray, 
              0, 
              part.PrimitiveCount * 3);
          for (int j = 0; j < faceArray.Length; j++) {
            faceArray[j] = new Quad(
                indexArray[j*3+2] + IndexOffset, 
                indexArray[j*3+1] + IndexOffset, 
                indexArray[j*3] + IndexOffset, materialIndex);
          }
        }

        BoundFaces.AddRange(faceArray);
      }
    }

    /// <summary>
    /// Reads every face added so far. Call it again after adding models, or the new faces will not
    /// be in the tree.
    /// </summary>
    public void BuildNodes(int maxDepth, float minSize) {
      FaceExtents = new BoundingBox[BoundFaces.Count];
      // Starts as an inverted box so the first face's Min and Max replace it. With no faces it
      // stays inverted, and every face loop is skipped.
      BoundExtent = new BoundingBox(
          new Vector3(float.PositiveInfinity), 
          new Vector3(float.NegativeInfinity));

      for (int i = 0; i < BoundFaces.Count; i++) {
        Vector3 p0 = BoundVertices[BoundFaces[i].GetFirstValue()];
        Vector3 p1 = BoundVertices[BoundFaces[i].GetSecondValue()];
        Vector3 p2 = BoundVertices[BoundFaces[i].GetThirdValue()];

        FaceExtents[i].Min = Vector3.Min(p0, Vector3.Min(p1, p2));
        FaceExtents[i].Max = Vector3.Max(p0, Vector3.Max(p1, p2));
        BoundExtent.Min = Vector3.Min(BoundExtent.Min, FaceExtents[i].Min);
        BoundExtent.Max = Vector3.Max(BoundExtent.Max, FaceExtents[i].Max);
      }

      var contents = new List<TempNode>();
      contents.Add(new TempNode());
      contents[0].bounds = BoundExtent;

      var Children = new BoundingBox[8];
      for (int i = 0; i < BoundFaces.Count; i++) {
        int current = 0;
        int depth = 0;
        BoundingBox box = BoundExtent;

        // A face sinks to the deepest octant that wholly contains it. A face that crosses a split
        // stays in the current node, so large faces sit near the root.
        while (box.Contains(FaceExtents[i]) == ContainmentType.Contains) {
          int octant = -1;
          // A node at maxDepth, or one whose children would be smaller than minSize, is not split.
          Vector3 half = 0.5f * (box.Max - box.Min);
          bool split = depth < maxDepth && Math.Max(half.X, Math.Max(half.Y, half.Z)) >= minSize;
          for (int j = 0; split && j < 8; j++) {
            Children[j] = SplitBounds(box, (Splitter)j);
            if (Children[j].Contains(FaceExtents[i]) 
                == ContainmentType.Contains) {
              octant = j;
              break;
            }
          }

          // No single child holds the face, or the node is not split, so it is stored at this level.
          if (octant == -1) {
            contents[current].faceIndices.Add(i);
            break;
          }

          int N = -1;
          for (int j = 0; j < contents[current].childIndices.Count; j++) {
            if (contents[contents[current].childIndices[j]].octant 
                == octant) {
              N = j;
              break;
            }
          }

          // Reuse an existing child for this octant, or create it. Only octants that actually
          // receive faces get nodes.
          if (N != -1) {
            current = contents[current].childIndices[N];
          } else {
            TempNode parent = contents[current];
            var leaf = new TempNode();
            leaf.octant = octant;
            leaf.bounds = Children[octant];
            contents.Add(leaf);
            current = contents.Count - 1;
            parent.childIndices.Add(current);
          }

          box = Children[octant];
          depth++;
        }
      }

      BoundTree = new CollisionNode[contents.Count];
      NodeQueue = new int[contents.Count];
      for (int i = 0; i < BoundTree.Length; i++) {
        BoundTree[i].childIndices = new int[contents[i].childIndices.Count];
        for (int j = 0; j < BoundTree[i].childIndices.Length; j++) {
          BoundTree[i].childIndices[j] = contents[i].childIndices[j];
        }

        BoundTree[i].faceIndices = new int[contents[i].faceIndices.Count];
        contents[i].faceIndices.CopyTo(BoundTree[i].faceIndices);

        BoundTree[i].bounds = contents[i].bounds;
      }

      contents.Clear();
    }

    /// <summary>
    /// Splitter values 0 to 7 are the eight octants, so the loop in BuildNodes can cast its index
    /// directly.
    /// </summary>
    private BoundingBox SplitBounds(BoundingBox box, Splitter on) {
      Vector3 scale;
      const float epsilon = 0.00001f;

      switch (on) {
        case Splitter.XY:
          scale = new Vector3(1f, 1f, 0f);
          break;
        case Splitter.XZ:
          scale = new Vector3(1f, 0f, 1f);
          break;
        case Splitter.XYZ:
          scale = new Vector3(1f, 1f, 1f);
          break;
        case Splitter.None:
          scale = new Vector3(0f, 0f, 0f);
          break;
        case Splitter.Z:
          scale = new Vector3(0f, 0f, 1f);
          break;
        case Splitter.Y:
          scale = new Vector3(0f, 1f, 0f);
          break;
        case Splitter.X:
          scale = new Vector3(1f, 0f, 0f);
          break;
        case Splitter.YZ:
          scale = new Vector3(0f, 1f, 1f);
          break;
        default:
          scale = Vector3.Zero;
          break;
      }


      // Each child is half the box on every axis. The X, Y and Z bits of the Splitter pick the
      // upper half on that axis. For example, X from 0 to 10 with Splitter.X gives 5 to 10.
      Vector3 halfway = 0.5f*(box.Max - box.Min);
      BoundingBox result;
      result.Min = box.Min
        + new Vector3(scale.X*halfway.X, scale.Y*halfway.Y, scale.Z*halfway.Z);
      result.Max = result.Min + halfway;

      // Each child is widened by a tiny fraction of its half size. For example, 5..10 becomes
      // 4.99995..10.00005, so a face lying exactly on a split plane still fits a child.
      result.Min = result.Min - epsilon*halfway;
      result.Max = result.Max + epsilon*halfway;

      return result;
    }

    /// <summary>
    /// Materials and NodeQueue are kept. BoundTree becomes null, so contacts cannot be collected
    /// until AddModel and BuildNodes run again.
    /// </summary>
    public void ClearData() {
      BoundFaces.Clear();
      BoundVertices.Clear();
      FaceExtents = null;
      BoundTree = null;
    }

    private Vector3 ClosestPointOnTriangle(
        Vector3 point, 
        Vector3 v0, 
        Vector3 v1, 
        Vector3 v2) {
      Vector3 diff = v0 - point;
      Vector3 edge0 = v1 - v0;
      Vector3 edge1 = v2 - v0;

      double a00 = edge0.LengthSquared();
      double a01 = Vector3.Dot(edge0, edge1);
      double a11 = edge1.LengthSquared();
      double b0 = Vector3.Dot(diff, edge0);
      double b1 = Vector3.Dot(diff, edge1);
      double c = diff.LengthSquared();
      double det = System.Math.Abs(a00*a11 - a01*a01);
      // s and t are still scaled by det here. Dividing happens only in the interior branch, so det
      // near zero is only divided by for an interior point.
      double s = a01*b1 - a11*b0;
      double t = a01*b0 - a00*b1;
      double sqrDistance;

      // Picks the region of the unclamped minimum relative to the triangle. Interior points are
      // rescaled by 1/det; outside points are clamped to the nearest edge or corner. sqrDistance
      // is computed in every branch, but only s and t are used.
      if (s + t <= det) {
        if (s < 0) {
          if (t < 0) {
            if (b0 < 0) {
              t = 0;
              if (-b0 >= a00) {
                s = 1;
                sqrDistance = a00 + 2*b0 + c;
              } else {
                s = -b0/a00;
                sqrDistance = b0*s + c;
              }
            } else {
              s = 0;
              if (b1 >= 0) {
                t = 0;
                sqrDistance = c;
              } else if (-b1 >= a11) {
                t = 1;
                sqrDistance = a11 + 2*b1 + c;
              } else {
                t = -b1/a11;
                sqrDistance = b1*t + c;
              }
            }
          } else {
            s = 0;

            if (b1 >= 0) {
              t = 0;
              sqrDistance = c;
            } else if (-b1 >= a11) {
              t = 1;
              sqrDistance = a11 + 2*b1 + c;
            } else {
              t = -b1/a11;
              sqrDistance = b1*t + c;
            }
          }
        } else if (t < 0) {
          t = 0;

          if (b0 >= 0) {
            s = 0;
            sqrDistance = c;
          } else if (-b0 >= a00) {
            s = 1;
            sqrDistance = a00 + 2*b0 + c;
          } else {
            s = -b0/a00;
            sqrDistance = b0*s + c;
          }
        } else {
          double invDet = 1/det;
          s *= invDet;
          t *= invDet;
          sqrDistance = s*(a00*s + a01*t + 2*b0) 
            + t*(a01*s + a11*t + 2*b1) + c;
        }
      } else {
        double tmp0, tmp1, numer, denom;

        if (s < 0) {
          tmp0 = a01 + b0;
          tmp1 = a11 + b1;
          if (tmp1 > tmp0) {
            numer = tmp1 - tmp0;
            denom = a00 - 2*a01 + a11;

            if (numer >= denom) {
              s = 1;
              t = 0;
              sqrDistance = a00 + 2*b0 + c;
            } else {
              s = numer/denom;
              t = 1 - s;
              sqrDistance = s*(a00*s + a01*t + 2*b0) 
                + t*(a01*s + a11*t + 2*b1) + c;
            }
          } else {
            s = 0;
            if (tmp1 <= 0) {
              t = 1;
              sqrDistance = a11 + 2*b1 + c;
            } else if (b1 >= 0) {
              t = 0;
              sqrDistance = c;
            } else {
              t = -b1/a11;
              sqrDistance = b1*t + c;
            }
          }
        } else if (t < 0) {
          tmp0 = a01 + b1;
          tmp1 = a00 + b0;

          if (tmp1 > tmp0) {
            numer = tmp1 - tmp0;
            denom = a00 - 2*a01 + a11;

            if (numer >= denom) {
              t = 1;
              s = 0;
              sqrDistance = a11 + 2*b1 + c;
            } else {
              t = numer/denom;
              s = 1 - t;
              sqrDistance = s*(a00*s + a01*t + 2*b0) 
                + t*(a01*s + a11*t + 2*b1) + c;
            }
          } else {
            t = 0;
            if (tmp1 <= 0) {
              s = 1;
              sqrDistance = a00 + 2*b0 + c;
            } else if (b0 >= 0) {
              s = 0;
              sqrDistance = c;
            } else {
              s = -b0/a00;
              sqrDistance = b0*s + c;
            }
          }
        } else {
          numer = a11 + b1 - a01 - b0;
          if (numer <= 0) {
            s = 0;
            t = 1;
            sqrDistance = a11 + 2*b1 + c;
          } else {
            denom = a00 - 2*a01 + a11;

            if (numer >= denom) {
              s = 1;
              t = 0;
              sqrDistance = a00 + 2*b0 + c;
            } else {
              s = numer/denom;
              t = 1 - s;
              sqrDistance = s*(a00*s + a01*t + 2*b0) 
                + t*(a01*s + a11*t + 2*b1) + c;
            }
          }
        }
      }

      // Gives the point of triangle v0,v1,v2 closest to point as v0 + s*edge0 + t*edge1, with s,t
      // clamped to s>=0, t>=0, s+t<=1.
      return v0 + (float) s*(v1 - v0) + (float) t*(v2 - v0);
    }

    /// <summary>
    /// Appends results to the caller's lists without clearing them. Requires BuildNodes to have run
    /// since the last ClearData.
    /// </summary>
    public void CollectContacts(
        BoundingSphere sphere, 
        List<Quad> faces, 
        List<Vector3> contacts) {
      float r2 = sphere.Radius*sphere.Radius;

      if (BoundTree.Length == 0) {
        return;
      }

      int c = 0, d = 1;
      // NodeQueue works as a breadth-first queue, read at c and written at d. Each node has one
      // parent and is queued at most once, so a queue as long as the node count never overflows.
      NodeQueue[0] = 0;
      while (c < d) {
        int f = NodeQueue[c];
        c++;

        // A node whose box misses the sphere is skipped, and so are all its descendants.
        if (BoundTree[f].bounds.Contains(sphere) != ContainmentType.Disjoint) {
          for (int i = 0; i < BoundTree[f].faceIndices.Length; i++) {
            // Cheap box test against the face's own bounds before the exact closest-point test.
            if (FaceExtents[BoundTree[f].faceIndices[i]].Contains(sphere)
                != ContainmentType.Disjoint) {
              Vector3 p0 = BoundVertices[BoundFaces[BoundTree[f].faceIndices[i]].GetFirstValue()];
              Vector3 p1 = BoundVertices[BoundFaces[BoundTree[f].faceIndices[i]].GetSecondValue()];
              Vector3 p2 = BoundVertices[BoundFaces[BoundTree[f].faceIndices[i]].GetThirdValue()];
              Vector3 cp = ClosestPointOnTriangle(sphere.Center, p0, p1, p2);
              float d2 = (cp - sphere.Center).LengthSquared();
              // Touching counts as contact: a distance equal to the radius is included. The face
              // and its contact point are appended in matching order, so faces[k] goes with
              // contacts[k].
              if (d2 <= r2) {
                faces.Add(BoundFaces[BoundTree[f].faceIndices[i]]);
                contacts.Add(cp);
              }
            }
          }

          int childCount = BoundTree[f].childIndices.Length;
          for (int i = 0; i < childCount; i++) {
            NodeQueue[d++] = BoundTree[f].childIndices[i];
          }
        }
      }
    }
  }
}
