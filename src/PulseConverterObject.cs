/*
 * Holds lookup tables of volume, total-volume and time unit factors with their short labels, plus
 * static indexes that pick the current units. The two properties turn those indexes into display
 * strings. Each factor array lines up position by position with its label array, so each index
 * must stay inside the arrays it selects from.
 */
namespace FlowInspector3
{
    public static class PulseConverterObject
    {
        /// <summary>
        /// Fifteen factors, paired by position with the fifteen labels in m_VTotalDesc.
        /// </summary>
        public static double[] m_VTotalUnit = new double[] { 1.0, 0.001, 1.0E-06, 3.785412, 0.003785412, 3.785412E-06, 0.02380952, 0.003785412, 3.78541E-06, 1.336805E-07, 0.832674133, 0.000832674133, 8.32674133E-07, 3.68265995E-05, 3.0688873E-06 };
        public static string[] m_VTotalDesc = new string[] { "G", "Gk", "MG", "L", "kL", "ML", "B", "m³", "m³k", "M ft³", "IG", "IGk", "MIG", "AI", "AF" };

        /// <summary>
        /// Nine factors, paired by position with the nine labels in m_VDesc.
        /// </summary>
        public static double[] m_VUnit = new double[] { 1.0, 3.785412, 0.1336805, 0.003785412, 3.785412E-06, 1.0E-06, 0.02380952, 0.832674133, 8.32674133E-07 };

        public static string[] m_VDesc = new string[] { "G", "L", "ft³", "m³", "ML", "MG", "B", "IG", "MIG" };

        /// <summary>
        /// Four factors paired with m_TDesc; the default TUnit_Index of 1 selects the entry whose
        /// factor is 1.0.
        /// </summary>
        public static double[] m_TUnit = new double[] { 0.016666667, 1.0, 60.0, 1440.0 };
        public static string[] m_TDesc = new string[] { "S", "M", "H", "D" };

        /// <summary>
        /// With these defaults GetFlowUnitsString yields m_VDesc[0] + "/" + m_TDesc[1], that is
        /// "G/M", and GetTotalUnits yields "G".
        /// </summary>
        public static int VTotalUnit_Index = 0;
        public static int TUnit_Index = 1;
        public static int VUnit_Index = 0;

        public static string GetFlowUnitsString
        {
            get
            {
                // An index outside its array throws IndexOutOfRangeException; nothing here clamps
                // or wraps it.
                return m_VDesc[VUnit_Index] + "/" + m_TDesc[TUnit_Index];
            }
        }

        public static string GetTotalUnits
        {
            get
            {
                // The ?? fallback only covers a null element, not an index outside the array,
                // which still throws.
                return m_VTotalDesc[VTotalUnit_Index] ?? "";
            }
        }
    }
}
