using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Elder.Core.Exceptions;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Elder.Core.PostProcessor {
  /// <summary>
  /// Represents a HalfToneDots post processor.
  /// </summary>
  public class HalfToneDotsProcessor : ProcessorBase {

    #region Fields

    /// <summary>
    /// The name of the dot count parameter.
    /// </summary>
    private const string DotCountParam = "dotCount";

    /// <summary>
    /// The name of the division count parameter.
    /// </summary>
    private const string DivisionCountParam = "divisionCount";

    #endregion

    #region Parameters

    /// <summary>
    /// The dot count parameter.
    /// </summary>
    private EffectParameter DotCountParameter;

    /// <summary>
    /// The divison count parameter.
    /// </summary>
    private EffectParameter DivisionCountParameter;

    #endregion

    /// <summary>
    /// Fills the defaults.
    /// </summary>
    public HalfToneDotsProcessor ( ) {
      defaultParameters[DotCountParam] = 100f;
      defaultParameters[DivisionCountParam] = 4f;
    }

    #region Paramter Properties

    /// <summary>
    /// Sets the dot count property.
    /// </summary>
    public float DotCount {
      // Write-only, and the setter writes straight to the bound parameter, so it throws until
      // LoadContent has run and again after UnloadContent.
      set => DotCountParameter.SetValue (value);
    }

    /// <summary>
    /// Sets the divison count property.
    /// </summary>
    public float DivisionCount {
      set => DivisionCountParameter.SetValue (value);
    }

    #endregion

    /// <summary>
    /// Load the content for the halftone dots effect.
    /// </summary>
    /// <param name="width"> The screen width in pixels.</param>
    /// <param name="height"> The screen height in pixels.</param>
    /// <param name="contentManager">The content manager.</param>
    public override void LoadContent (int width, int height, ResourceContentManager contentManager) {
      // Any failure in loading or binding, including a missing parameter name, surfaces as a
      // ContentException with the cause kept as the inner exception.
      try {

        // First, load and set the effect

        effect = contentManager.Load<Effect>( "post_halftone" );

        // Bind parameters

        DotCountParameter = this[ DotCountParam ];
        // Both parameters must be bound before ResetToDefault below, which writes through them.
        DivisionCountParameter = this[ DivisionCountParam ];

        // Load resources

        this[ "ditherMap" ].SetValue( contentManager.Load<Texture3D>( "dither" ) );

        // Defaults

        ResetToDefault( );
      } catch (Exception exc) {

        // Wrap
        throw new ContentException ( ErrorCodes.Content_FailedCreateEffect( "HalfToneDots:" ), exc );
      }    
    }

    /// <summary>
    /// Resets the effect to the default parameters.
    /// </summary>
    public override void ResetToDefault ( ) {
      // The casts assume the defaults table stores these entries as boxed floats; another numeric
      // type throws an invalid cast here.
      DotCountParameter.SetValue( ( float )defaultParameters[DotCountParam] );
      DivisionCountParameter.SetValue( ( float )defaultParameters[DivisionCountParam] );
    }

    /// <summary>
    /// Unload the content for the halftone dots effect.
    /// </summary>
    public override void UnloadContent ( ) {
      // Dropping the references makes later DotCount or DivisionCount writes fail with a null
      // reference rather than touch an unloaded effect.
      DivisionCountParameter = DotCountParameter = null;
      base.UnloadContent( );
    }
  }
}
