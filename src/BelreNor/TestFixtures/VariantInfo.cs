/*
 * Holds one named variant's settings (test root path, CPU details, frequency and two timeout
 * periods) as settable properties with no validation.
 */
namespace BelreNor.TestFixtures
{
    public class VariantInfo
    {
        public string Name { get; set; }
        public string TestsRootPath { get; set; }

        public string CPU { get; set; }
        public string CPUMake { get; set; }

        public int Frequency { get; set; }

        public int GhostTimeoutPeriod { get; set; }
        public int SimulatorTimeoutPeriod { get; set; }
    }
}
