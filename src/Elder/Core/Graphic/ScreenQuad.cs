/*
 * Draws screen-covering geometry for post processing through three shared renderers: a full-screen
 * quad, a 100 by 100 vertex grid, and a quad whose corners are supplied on each call. Each
 * renderer builds its vertex data from the game's render device on first use and is reused for
 * every later call. Drawing only binds the vertex declaration, vertex source and indices and then
 * issues the primitive call. Effects, textures and render states are not set here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Elder.Core.Exceptions;
using App.Security;

namespace Elder.Core.Graphic
{
	/// <summary>
	/// ScreenQuad primitive useful for post processing
	/// </summary>
	public static class ScreenQuad
	{
		/// <summary>
		/// Each renderer is created on its first draw and kept afterwards, so that first draw has
		/// to happen after the render device exists.
		/// </summary>
		static FullQuadBuffer Renderer;
		static GridBuffer GridRenderer;
		static DynamicQuad ClipRenderer;

		/// <summary>
		/// Draw post processing screen quad
		/// </summary>
		public static void Draw()
		{
			if (Renderer == null)
				Renderer = new FullQuadBuffer();
			Renderer.Draw();
		}

		/// <summary>
		/// Draw screen quad grid
		/// </summary>
		public static void DrawGrid()
		{
			if (GridRenderer == null)
				GridRenderer = new GridBuffer(100, 100);
			GridRenderer.Draw();
		}

		/// <summary>
		/// Draw screen-space rectangle
		/// </summary>
		/// <param name="a">First corner</param>
		/// <param name="b">Opposite corner</param>
		public static void Draw(Vector2 a, Vector2 b)
		{
			if (ClipRenderer == null)
				ClipRenderer = new DynamicQuad();
			ClipRenderer.Draw(a, b);
		}

		/// <summary>
		/// Four vertices at depth 0.5 in clip space, ordered lower left, upper left, lower right,
		/// upper right, so the triangle strip 0,1,2 then 1,2,3 covers the viewport.
		/// </summary>
		private sealed class FullQuadBuffer
		{
			object Buffer;
			object Declaration;

			public FullQuadBuffer()
			{
				VertexPositionTexture[] data = new VertexPositionTexture[4];
				// Texture v runs against clip y, so the top edge (y = 1) samples v = 0.
				data[1] = new VertexPositionTexture(new Vector3(-1, 1, 0.5f), new Vector2(0, 0));
				data[3] = new VertexPositionTexture(new Vector3(1, 1, 0.5f), new Vector2(1, 0));
				data[0] = new VertexPositionTexture(new Vector3(-1, -1, 0.5f), new Vector2(0, 1));
				data[2] = new VertexPositionTexture(new Vector3(1, -1, 0.5f), new Vector2(1, 1));
				Buffer = new VertexBuffer(GameManager.Instance.RenderContext.GraphicDevice, typeof(VertexPositionTexture), 4, BufferUsage.WriteOnly);
				Declaration = new VertexDeclaration(GameManager.Instance.RenderContext.GraphicDevice, VertexPositionTexture.VertexElements);
				((VertexBuffer)Buffer).SetData(data);
			}

			public void Draw()
			{
				GameManager.Instance.RenderContext.GraphicDevice.VertexDeclaration = (VertexDeclaration)Declaration;
				GameManager.Instance.RenderContext.GraphicDevice.Vertices[0].SetSource((VertexBuffer)Buffer, 0, VertexPositionTexture.SizeInBytes);
				GameManager.Instance.RenderContext.GraphicDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
			}
		}

		private sealed class GridBuffer
		{
			object Buffer;
			int Width;
			int Height;
			object Indices;
			object Declaration;

			/// <summary>
			/// Spreads a width by height lattice evenly over clip space, with vertex (x, y) stored
			/// at index x + y * width, then indexes two triangles per cell.
			/// </summary>
			public GridBuffer(int width, int height)
			{
				// With fewer than two vertices on an axis there are no cells, and the Width - 1 or
				// Height - 1 divisor below would be zero.
				if (width < 2 || height < 2)
					throw new RenderException(StringDecryptor.DecryptString2(8136), new ArgumentOutOfRangeException());
				Width = width;
				Height = height;
				VertexPositionTexture[] data = new VertexPositionTexture[Width * Height];
				for (int x = 0; x < Width; ++x)
				{
					for (int y = 0; y < Height; ++y)
					{
						// With width 3, x = 0, 1, 2 gives clip x of -1, 0, 1 and u of 0, 0.5, 1; v
						// is flipped, so the bottom row y = 0 gets v = 1.
						data[x + y * Width] = new VertexPositionTexture(new Vector3(-1 + (2.0f * x) / (Width - 1), (-1 + (2.0f * y) / (Height - 1)), 0.5f), new Vector2((float)x / (Width - 1), (1 - ((float)y) / (Height - 1))));
					}
				}
				Buffer = new VertexBuffer(GameManager.Instance.RenderContext.GraphicDevice, typeof(VertexPositionTexture), Width * Height, BufferUsage.WriteOnly);
				((VertexBuffer)Buffer).SetData(data);
				Declaration = new VertexDeclaration(GameManager.Instance.RenderContext.GraphicDevice, VertexPositionTexture.VertexElements);
				// Indices are 16-bit, so width * height must stay at or below 65536 for the ushort
				// casts below to hold.
				ushort[] indices = new ushort[(Width - 1) * (Height - 1) * 3 * 2];
				for (int i = 0, x = 0; x < Width - 1; ++x)
				{
					for (int y = 0; y < Height - 1; ++y)
					{
						// a, b, c and d are the cell's corners (x, y), (x+1, y), (x+1, y+1) and
						// (x, y+1); the triangles a,c,b and a,d,c share the diagonal a–c and wind
						// the same way.
						var a = (ushort)(x + 0 + y * Width);
						var b = (ushort)(x + 1 + (y + 0) * Width);
						var c = (ushort)(x + 1 + (y + 1) * Width);
						var d = (ushort)(x + 0 + (y + 1) * Width);
						indices[i + 0] = a;
						indices[i + 1] = c;
						indices[i + 2] = b;
						indices[i + 3] = a;
						indices[i + 4] = d;
						indices[i + 5] = c;
						// i is shared by both loops, so each cell's six indices follow the
						// previous cell's, in x-major order.
						i += 6;
					}
				}
				Indices = (new IndexBuffer(GameManager.Instance.RenderContext.GraphicDevice, typeof(ushort), (Width - 1) * (Height - 1) * 2 * 3, BufferUsage.WriteOnly));
				((IndexBuffer)Indices).SetData(indices);
			}

			public void Draw()
			{
				GameManager.Instance.RenderContext.GraphicDevice.VertexDeclaration = (VertexDeclaration)Declaration;
				GameManager.Instance.RenderContext.GraphicDevice.Vertices[0].SetSource((VertexBuffer)Buffer, 0, VertexPositionTexture.SizeInBytes);
				GameManager.Instance.RenderContext.GraphicDevice.Indices = ((IndexBuffer)Indices);
				// The triangle count is the index count built above divided by three, spread over
				// all Width * Height vertices.
				GameManager.Instance.RenderContext.GraphicDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, Width * Height, 0, (Width - 1) * (Height - 1) * 2);
			}
		}

		/// <summary>
		/// Keeps its quad in client memory and overwrites the corner positions on each draw, so no
		/// vertex buffer is created or refilled.
		/// </summary>
		private sealed class DynamicQuad
		{
			object Vertices;
			object Indices;
			object Declaration;

			public DynamicQuad()
			{
				// Only the corners' X and Y change per draw; depth and texture coordinates are set
				// here once, v flipped as in FullQuadBuffer.
				VertexPositionTexture[] data = new VertexPositionTexture[4];
				data[0] = new VertexPositionTexture(new Vector3(1, 1, 0.5f), new Vector2(1, 0));
				data[1] = new VertexPositionTexture(new Vector3(-1, 1, 0.5f), new Vector2(0, 0));
				data[2] = new VertexPositionTexture(new Vector3(-1, -1, 0.5f), new Vector2(0, 1));
				data[3] = new VertexPositionTexture(new Vector3(1, -1, 0.5f), new Vector2(1, 1));
				Vertices = data;
				Indices = new short[] { 0, 1, 2, 0, 2, 3 };
				Declaration = new VertexDeclaration(GameManager.Instance.RenderContext.GraphicDevice, VertexPositionTexture.VertexElements);
			}

			/// <summary>
			/// a and b are written unchanged into the vertex X and Y, in the same space as the full
			/// quad's corners; for example, a = (-1, 1) and b = (0, 0) covers the upper-left
			/// quarter.
			/// </summary>
			public void Draw(Vector2 a, Vector2 b)
			{
				GameManager.Instance.RenderContext.GraphicDevice.VertexDeclaration = (VertexDeclaration)Declaration;
				VertexPositionTexture[] data = (VertexPositionTexture[])Vertices;
				// Vertex 0 takes b's X and a's Y, and vertex 2 takes a's X and b's Y, so the fixed
				// triangles always span the rectangle; swapping a and b reverses their winding.
				data[0].Position.X = b.X;
				data[0].Position.Y = a.Y;
				data[1].Position.X = a.X;
				data[1].Position.Y = a.Y;
				data[2].Position.X = a.X;
				data[2].Position.Y = b.Y;
				data[3].Position.X = b.X;
				data[3].Position.Y = b.Y;
				// The vertex array is passed to the device on every call, so the edits above take
				// effect without a buffer upload.
				GameManager.Instance.RenderContext.GraphicDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, data, 0, 4, (short[])Indices, 0, 2);
			}
		}
	}
}
