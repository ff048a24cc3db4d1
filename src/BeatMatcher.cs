/// <summary>
/// Energy beat detector over one frequency band of a spectrum. The spectrum is split into octave
/// bands: band b holds the bins from 2^b - 1 up to 2^(b+1) - 1 (band 0 is bin 0, band 2 bins 3-6,
/// about 35-80 Hz for a 2048-bin spectrum at 48 kHz). Each update compares the band's energy with the
/// average of the last historyLength updates; a beat is an energy above beatThreshold times that
/// average, once the history is full.
/// </summary>
public class BeatMatcher
{
    public readonly int band;
    public readonly int historyLength;

    /// <summary>How far above the recent average the energy must rise to count as a beat.</summary>
    public float beatThreshold = 1.5f;

    private readonly int firstBin;
    private readonly int endBin;

    private readonly float[] history;
    private int historyCount;
    private int historyNext;
    private int channel = -1;

    public BeatMatcher(int band, int spectrumLength, int historyLength)
    {
        this.band = band;
        this.historyLength = historyLength;

        firstBin = System.Math.Min((1 << band) - 1, spectrumLength);
        endBin = System.Math.Min((1 << (band + 1)) - 1, spectrumLength);

        history = new float[historyLength > 0 ? historyLength : 1];
    }

    /// <summary>Whether the last UpdateSpectrum found a beat.</summary>
    public bool Beat { get; private set; }

    /// <summary>
    /// Takes the next spectrum, read from channel. A spectrum of another channel than the last one
    /// starts the history again, since its energies do not compare.
    /// </summary>
    public void UpdateSpectrum(float[] spectrum, int channel)
    {
        if (channel != this.channel)
        {
            this.channel = channel;
            historyCount = 0;
            historyNext = 0;
        }

        float energy = 0f;
        int end = System.Math.Min(endBin, spectrum.Length);
        for (int i = firstBin; i < end; i++)
        {
            energy += spectrum[i] * spectrum[i];
        }

        if (historyCount == history.Length)
        {
            float average = 0f;
            for (int i = 0; i < history.Length; i++)
            {
                average += history[i];
            }
            average /= history.Length;

            // Silence has no beat, however small the average.
            Beat = energy > 0f && energy > beatThreshold * average;
        }
        else
        {
            Beat = false;
            historyCount++;
        }

        history[historyNext] = energy;
        historyNext = (historyNext + 1) % history.Length;
    }
}
