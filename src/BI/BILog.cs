namespace BI
{
    /// <summary>
    /// Hardware and OS description gathered for a log record; sizes are whole numbers in the units
    /// the collector supplies.
    /// </summary>
    public class BILogEnv
    {
        
        public string cpu_version;
        public string gpu_version;
        
        public string os;
        public string os_version;
        public string directx_version;
        
        public long memory_size;
        public long gpu_memory_size;
    }

    /// <summary>
    /// Timing figures for one log record.
    /// </summary>
    public class BILogMeasure
    {
        
        public double collect_cost;
        public double infer_cost;
    }
}
