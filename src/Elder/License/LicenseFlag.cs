/*
 * Licence feature bits, FeatureA to FeatureF at 2 to 64, plus Evaluation at 128. Values can be
 * ORed together.
 */
using System;

namespace Elder.License
{
    [Flags]
    public enum LicenseFlag : int
    {
        None = 0,
        FeatureA = 2,
        FeatureB = 4,
        FeatureC = 8,
        FeatureD = 16,
        FeatureE = 32,
        FeatureF = 64,
        Evaluation = 128,
    }
}
