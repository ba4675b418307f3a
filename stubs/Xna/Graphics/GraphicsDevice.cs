// Part of the XNA 3.1 stand-in (stubs/Xna): GraphicsDevice and its state (render targets, buffers, viewport); drawing draws nothing.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// XNA's interface also declares the DeviceCreated, DeviceDisposing, DeviceReset and
    /// DeviceResetting events; this stub has only the GraphicsDevice property.
    /// </summary>
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public sealed class GraphicsAdapter
    {
        private static readonly GraphicsAdapter defaultAdapter = new GraphicsAdapter();

        private GraphicsAdapter() { }

        public static GraphicsAdapter DefaultAdapter => defaultAdapter;

        // The stood-in renderer accepts multisampling up to four samples on any surface format.
        public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat surfaceFormat, bool isFullScreen, MultiSampleType sampleType)
            => CheckDeviceMultiSampleType(deviceType, surfaceFormat, isFullScreen, sampleType, out _);

        /// <summary>
        /// On success qualityLevels is always 1 in this stub, where XNA reports the quality level
        /// count the Direct3D driver gives back.
        /// </summary>
        public bool CheckDeviceMultiSampleType(DeviceType deviceType, SurfaceFormat surfaceFormat, bool isFullScreen, MultiSampleType sampleType, out int qualityLevels)
        {
            bool ok = sampleType <= MultiSampleType.FourSamples && surfaceFormat != SurfaceFormat.Unknown;
            qualityLevels = ok ? 1 : 0;
            return ok;
        }
    }

    public sealed class PresentationParameters
    {
        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; } = SurfaceFormat.Color;
        public bool IsFullScreen { get; set; }
        public MultiSampleType MultiSampleType { get; set; }
        public int MultiSampleQuality { get; set; }
        public bool EnableAutoDepthStencil { get; set; } = true;
        public DepthFormat AutoDepthStencilFormat { get; set; } = DepthFormat.Depth24;
        public IntPtr DeviceWindowHandle { get; set; }

        public PresentationParameters Clone() => (PresentationParameters)MemberwiseClone();
    }

    /// <summary>
    /// This stub holds only the six stored values; XNA's Viewport also computes AspectRatio and
    /// TitleSafeArea and offers Project and Unproject.
    /// </summary>
    [Serializable]
    public struct Viewport
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float MinDepth { get; set; }
        public float MaxDepth { get; set; }
    }

    // 3.1 only: one vertex stream and what was last bound to it.
    public sealed class VertexStream
    {
        internal VertexStream() { }

        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            if (offsetInBytes < 0) throw new ArgumentOutOfRangeException(nameof(offsetInBytes));
            if (vertexStride < 0) throw new ArgumentOutOfRangeException(nameof(vertexStride));
            VertexBuffer = vb;
            OffsetInBytes = vb == null ? 0 : offsetInBytes;
            VertexStride = vb == null ? 0 : vertexStride;
        }
    }

    public sealed class VertexStreamCollection
    {
        private readonly VertexStream[] streams = new VertexStream[16];

        internal VertexStreamCollection()
        {
            for (int i = 0; i < streams.Length; i++) streams[i] = new VertexStream();
        }

        public VertexStream this[int index]
        {
            get
            {
                if (index < 0 || index >= streams.Length) throw new ArgumentOutOfRangeException(nameof(index));
                return streams[index];
            }
        }
    }

    public class GraphicsDevice : IDisposable
    {
        private const int MaxRenderTargets = 4;
        private readonly RenderTarget[] renderTargets = new RenderTarget[MaxRenderTargets];
        private PresentationParameters presentationParameters;
        private Viewport viewport;
        private DepthStencilBuffer depthStencilBuffer;
        private bool backBufferCleared;
        private Vector4 backBufferValue; // the whole back buffer is the last colour it was cleared to

        public GraphicsDevice(GraphicsAdapter adapter, DeviceType deviceType, IntPtr renderWindowHandle, PresentationParameters presentationParameters)
        {
            if (adapter == null) throw new ArgumentNullException(nameof(adapter));
            if (presentationParameters == null) throw new ArgumentNullException(nameof(presentationParameters));
            GraphicsAdapter = adapter;
            DeviceType = deviceType;
            Vertices = new VertexStreamCollection();
            Apply(presentationParameters, renderWindowHandle);
        }

        public GraphicsAdapter GraphicsAdapter { get; }
        public DeviceType DeviceType { get; }
        public bool IsDisposed { get; private set; }
        public PresentationParameters PresentationParameters => presentationParameters;
        public VertexStreamCollection Vertices { get; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }
        public event EventHandler Disposing;

        public Viewport Viewport
        {
            get => viewport;
            set => viewport = value;
        }

        // 3.1 only.
        public DepthStencilBuffer DepthStencilBuffer
        {
            get => depthStencilBuffer;
            set => depthStencilBuffer = value;
        }

        private void Apply(PresentationParameters pp, IntPtr windowHandle)
        {
            presentationParameters = pp.Clone();
            if (windowHandle != IntPtr.Zero) presentationParameters.DeviceWindowHandle = windowHandle;
            if (presentationParameters.BackBufferWidth <= 0) presentationParameters.BackBufferWidth = 800;
            if (presentationParameters.BackBufferHeight <= 0) presentationParameters.BackBufferHeight = 600;
            Array.Clear(renderTargets, 0, renderTargets.Length);
            depthStencilBuffer = presentationParameters.EnableAutoDepthStencil
                ? new DepthStencilBuffer(this, presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight,
                    presentationParameters.AutoDepthStencilFormat, presentationParameters.MultiSampleType, presentationParameters.MultiSampleQuality)
                : null;
            backBufferCleared = false;
            viewport = FullViewport(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
        }

        private static Viewport FullViewport(int width, int height)
            => new Viewport { X = 0, Y = 0, Width = width, Height = height, MinDepth = 0f, MaxDepth = 1f };

        /// <summary>
        /// This stub only checks for disposal and shows nothing, where XNA presents the back buffer
        /// to the device window.
        /// </summary>
        public void Present() => ThrowIfDisposed();

        // 3.1 only: index 0..3; null on 0 goes back to the back buffer. The viewport follows target 0.
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            ThrowIfDisposed();
            if (renderTargetIndex < 0 || renderTargetIndex >= MaxRenderTargets) throw new ArgumentOutOfRangeException(nameof(renderTargetIndex));
            if (renderTarget != null && renderTarget.IsDisposed) throw new ObjectDisposedException(nameof(RenderTarget2D));
            renderTargets[renderTargetIndex] = renderTarget;
            if (renderTargetIndex == 0)
                viewport = renderTarget != null
                    ? FullViewport(renderTarget.Width, renderTarget.Height)
                    : FullViewport(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
        }

        public void Clear(Color color) => Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, color.ToVector4(), 1f, 0);

        // Clearing the colour fills every bound target (or the back buffer) with it; depth and stencil are not kept.
        public void Clear(ClearOptions options, Vector4 color, float depth, int stencil)
        {
            ThrowIfDisposed();
            if ((options & ClearOptions.Target) == 0) return;
            bool any = false;
            foreach (var rt in renderTargets)
                if (rt != null) { rt.Fill(color); any = true; }
            if (!any) { backBufferCleared = true; backBufferValue = color; }
        }

        // 3.1 only: copies the back buffer into the texture.
        public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
        {
            // Draw calls never reach the back buffer in this stub, so the texture only gets the
            // last colour Clear gave while no render target was bound, or transparent black if
            // there was no such Clear; XNA copies the rendered pixels.
            if (resolveTarget == null) throw new ArgumentNullException(nameof(resolveTarget));
            ThrowIfDisposed();
            resolveTarget.ThrowIfDisposed();
            resolveTarget.Fill(backBufferCleared ? backBufferValue : new Vector4(0f, 0f, 0f, 0f));
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) => CheckDraw(primitiveCount);

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            if (vertexData == null) throw new ArgumentNullException(nameof(vertexData));
            CheckDraw(primitiveCount);
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount)
            => CheckDraw(primitiveCount);

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
            short[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
            if (vertexData == null) throw new ArgumentNullException(nameof(vertexData));
            if (indexData == null) throw new ArgumentNullException(nameof(indexData));
            CheckDraw(primitiveCount);
        }

        private void CheckDraw(int primitiveCount)
        {
            ThrowIfDisposed();
            if (primitiveCount < 0) throw new ArgumentOutOfRangeException(nameof(primitiveCount));
        }

        private void ThrowIfDisposed()
        {
            if (IsDisposed) throw new ObjectDisposedException(nameof(GraphicsDevice));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed) return;
            Disposing?.Invoke(this, EventArgs.Empty);
            IsDisposed = true;
        }
    }
}
