/*
 * Holds five integer radiation amounts. It can build a new state as a weighted mix of four other
 * states, and it can reduce its amounts to a single weighted total.
 */
using MessagePack;

namespace Atomcraft;

public struct RadiationState {
  public int GammaRays;
  public int BetaParticles;
  public int XRays;
  public int Neutrons;
  public int AlphaParticles;

  public RadiationState(int gamma, int beta, int x, int neutrons, int alpha) {
    GammaRays = gamma;
    BetaParticles = beta;
    XRays = x;
    Neutrons = neutrons;
    AlphaParticles = alpha;
  }

  /// <summary>
  /// Each amount is the weighted sum of the four inputs, cut toward zero by the int cast. For
  /// example, ul.GammaRays 100 at weight 0.25, 30 at 0.5 and two zeros give 25 + 15 = 40.
  /// </summary>
  public RadiationState(RadiationState ul, RadiationState ur, RadiationState ll, RadiationState lr, float weight_ul, float weight_ur, float weight_ll, float weight_lr) {
    GammaRays = (int)(ul.GammaRays * weight_ul + ur.GammaRays * weight_ur + ll.GammaRays * weight_ll + lr.GammaRays * weight_lr);
    BetaParticles = (int)(ul.BetaParticles * weight_ul + ur.BetaParticles * weight_ur + ll.BetaParticles * weight_ll + lr.BetaParticles * weight_lr);
    XRays = (int)(ul.XRays * weight_ul + ur.XRays * weight_ur + ll.XRays * weight_ll + lr.XRays * weight_lr);
    Neutrons = (int)(ul.Neutrons * weight_ul + ur.Neutrons * weight_ur + ll.Neutrons * weight_ll + lr.Neutrons * weight_lr);
    AlphaParticles = (int)(ul.AlphaParticles * weight_ul + ur.AlphaParticles * weight_ur + ll.AlphaParticles * weight_ll + lr.AlphaParticles * weight_lr);
  }

  /// <summary>
  /// Calculates the total REMs (Roentgen Equivalent Man) based on the radiation amounts
  /// </summary>
  /// <returns>Total REMs value</returns>
  public float GetTotalREMS() {
    // Gamma and X-rays count once, neutrons five times, and beta and alpha twenty times. The sum
    // is then scaled down, so 1000 beta gives 20000 × 0.00001 = 0.2.
    return (GammaRays * 1.0f + BetaParticles * 20.0f + XRays * 1.0f + Neutrons * 5.0f + AlphaParticles * 20.0f) * 0.00001f;
  }
}
