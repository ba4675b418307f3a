/*
 * Applies a bloom post-process in four passes of one effect, rendering through three reduced-size
 * targets before drawing into the caller's target. LoadContent must run first: it picks the
 * reduction from the detail setting, creates the targets, caches the effect parameters and applies
 * the defaults. The property setters, ResetToDefault and Draw all write through those cached
 * parameters, so calling them before LoadContent or after UnloadContent dereferences null.
 * UnloadContent disposes the targets and drops the parameter references.
 */
namespace Elder.Core.PostProcessor
{
  using Elder.Core.Properties;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;

  public class BloomProcessor : ProcessorBase
  {
    private RenderTarget2D sceneRenderTarget;
    private RenderTarget2D renderTarget1;
    private RenderTarget2D renderTarget2;
    private bool useAlphaBlend;
    private EffectParameter blurBlendParam;
    private EffectParameter glowIntensityParam;
    private EffectParameter highlightThresholdParam;
    private EffectParameter highlightIntensityParam;
    private EffectParameter blurWidthParam;
    private EffectParameter blueShiftParam;
    private EffectParameter texel2Param;
    private EffectParameter texel1Param;
    private EffectParameter sceneTextureParam;
    private EffectParameter blurTextureParam;

    /// <summary>
    /// Fills the defaults: no glow.
    /// </summary>
    public BloomProcessor()
    {
      // Values are stored boxed and later unboxed by exact type in ResetToDefault, so each must
      // stay a float, or a bool for BlueShift; a double here would throw InvalidCastException.
      this.defaultParameters["BlurBlend"] = 0f;
      this.defaultParameters["GlowIntensity"] = 0f;
      this.defaultParameters["HighlightIntensity"] = 0f;
      this.defaultParameters["HighlightThreshold"] = 1f;
      this.defaultParameters["BlurWidth"] = 1f;
      this.defaultParameters["BlueShift"] = false;
    }

    public bool UseAlphaBlend
    {
      get => useAlphaBlend;
      set => useAlphaBlend = value;
    }

    /// <summary>
    /// These setters write straight to the effect and have no getters; a value lasts until
    /// ResetToDefault or the next LoadContent.
    /// </summary>
    public float GlowIntensity
    {
      set => glowIntensityParam.SetValue(value);
    }

    public float HighlightIntensity
    {
      set => highlightIntensityParam.SetValue(value);
    }

    public float HighlightThreshold
    {
      set => highlightThresholdParam.SetValue(value);
    }

    public float BlurWidth
    {
      set => blurWidthParam.SetValue(value);
    }

    public bool BlueShift
    {
      set => blueShiftParam.SetValue(value);
    }

    public override void Draw(Texture2D texture, RenderTarget2D target)
    {
      Vector2 texelSize;
      Viewport viewport;

      // Texel2 receives the viewport width and height in whole pixels, for example (1280, 720).
      texelSize = Vector2.Zero;
      viewport = GameManager.Instance.RenderContext.Viewport;
      texelSize.X = (float) viewport.Width;
      viewport = GameManager.Instance.RenderContext.Viewport;
      texelSize.Y = (float) viewport.Height;
      this.texel2Param.SetValue(texelSize);

      // Pass 0 draws the source texture into the scene target.
      GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, this.sceneRenderTarget);
      ProcessorBase.Draw(texture, this.effect, 0);
      // Each pass unbinds its target before the next pass reads it through GetTexture, so the
      // following pass samples finished contents.
      GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, null);

      GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, this.renderTarget1);
      // Pass 1 samples the scene result through Texel1 and writes renderTarget1.
      this.texel1Param.SetValue(this.sceneRenderTarget.GetTexture());
      ProcessorBase.Draw(texture, this.effect, 1);
      GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, null);

      GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, this.renderTarget2);
      // Pass 2 reads renderTarget1 through SceneTexture and writes renderTarget2.
      this.sceneTextureParam.SetValue(this.renderTarget1.GetTexture());
      ProcessorBase.Draw(texture, this.effect, 2);
      GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, null);

      GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, target);
      // Pass 3 binds renderTarget2 as BlurTexture and draws into the caller's target; every pass
      // also draws the original texture.
      this.blurTextureParam.SetValue(this.renderTarget2.GetTexture());
      ProcessorBase.Draw(texture, this.effect, 3);
      GameManager.Instance.RenderContext.GraphicDevice.SetRenderTarget(0, null);
    }

    public override void LoadContent(
      int width,
      int height,
      Microsoft.Xna.Framework.Content.ResourceContentManager contentManager)
    {
      // The downscale divisor for all three internal targets. A detail value outside the
      // four listed cases keeps the default of 4.
      int divisor;
      DetailType detailEffect;
      divisor = 4;
      // Example: a 1280 by 720 screen at Low gives 160 by 90 targets, while Ultra keeps them full
      // size; integer division drops any remainder.
      detailEffect = GameManager.Instance.Settings.Graphic_DetailEffect;
      switch (detailEffect)
      {
        case DetailType.Medium:
          divisor = 4;
          break;
        case DetailType.Ultra:
          divisor = 1;
          break;
        case DetailType.Low:
          divisor = 8;
          break;
        case DetailType.High:
          divisor = 2;
          break;
      }
      this.effect = contentManager.Load<Effect>("Effects/Bloom");
      this.renderTarget1 = new RenderTarget2D(GameManager.Instance.RenderContext.GraphicDevice, width / divisor, height / divisor, 1, SurfaceFormat.Color);
      this.renderTarget2 = new RenderTarget2D(GameManager.Instance.RenderContext.GraphicDevice, width / divisor, height / divisor, 1, SurfaceFormat.Color);
      this.sceneRenderTarget = new RenderTarget2D(GameManager.Instance.RenderContext.GraphicDevice, width / divisor, height / divisor, 1, SurfaceFormat.Color);
      this.sceneTextureParam = this["SceneTexture"];
      EffectParameter parameter = this["TexelSize"];
      this.blurTextureParam = this["BlurTexture"];
      this.highlightThresholdParam = this["HighlightThreshold"];
      this.glowIntensityParam = this["GlowIntensity"];
      this.blurBlendParam = this["BlurBlend"];
      this.highlightIntensityParam = this["HighlightIntensity"];
      this.blurWidthParam = this["BlurWidth"];
      this.blueShiftParam = this["BlueShift"];
      this.texel1Param = this["Texel1"];
      this.texel2Param = this["Texel2"];
      // TexelSize gets the reciprocal of the divisor, for example 0.125 at Low and 1 at Ultra;
      // ResetToDefault does not touch it.
      parameter.SetValue(1f / (float) divisor);
      // Defaults are applied last because they need every parameter cached above.
      this.ResetToDefault();
    }

    public override void ResetToDefault()
    {
      // BlurBlend has no public setter, so only this method writes it.
      this.blurBlendParam.SetValue((float) this.defaultParameters["BlurBlend"]);
      this.glowIntensityParam.SetValue((float) this.defaultParameters["GlowIntensity"]);
      this.highlightIntensityParam.SetValue((float) this.defaultParameters["HighlightIntensity"]);
      this.highlightThresholdParam.SetValue((float) this.defaultParameters["HighlightThreshold"]);
      this.blurWidthParam.SetValue((float) this.defaultParameters["BlurWidth"]);
      this.blueShiftParam.SetValue((bool) this.defaultParameters["BlueShift"]);
    }

    public override void UnloadContent()
    {
      // After this, the setters, ResetToDefault and Draw fail until LoadContent runs again.
      this.texel2Param = this.blurBlendParam = this.highlightThresholdParam = this.highlightIntensityParam = this.glowIntensityParam = this.blurTextureParam = this.texel1Param = this.blurWidthParam = this.sceneTextureParam = this.blueShiftParam = null;
      // The null checks let a call before LoadContent, or a second call, pass without disposing
      // anything.
      this.sceneRenderTarget?.Dispose();
      this.renderTarget1?.Dispose();
      this.renderTarget2?.Dispose();
      this.sceneRenderTarget = null;
      this.renderTarget1 = null;
      this.renderTarget2 = null;
      base.UnloadContent();
    }
  }
}
