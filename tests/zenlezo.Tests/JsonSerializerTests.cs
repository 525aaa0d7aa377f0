using System.IO;
using Xunit;
using zenlezo;

namespace zenlezo.Tests
{
    public class JsonSerializerTests
    {
        [Fact]
        public void SerializerRoundTripsAPortfolioConfig()
        {
            var cfg = new PfConfig { Name = "MPF1", DispType = "1" };
            cfg.BrandList.Add(new PfBrand("1001", "金"));
            var ser = JsonSerializer.Serializer<PfConfig>();
            using (var ms = new MemoryStream())
            {
                ser.WriteObject(ms, cfg);
                ms.Position = 0;
                var back = (PfConfig)ser.ReadObject(ms);
                Assert.Equal("MPF1", back.Name);
                Assert.Equal("金", back.BrandList[0].Name);
            }
        }
    }
}
