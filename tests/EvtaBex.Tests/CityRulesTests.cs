/*
 * Checks two watch helpers in SyraZo. CityUtils.GetCityType maps a city number to its type by the
 * block the number falls in. WatchTextConverter turns text into a fixed-length byte field and
 * back.
 */
using SyraZo;
using Xunit;

namespace EvtaBex.Tests
{
    public class CityRulesTests
    {
        /// <summary>
        /// One number from each block, plus 0xFFFE, which falls in none of them and gives Unknown.
        /// </summary>
        [Theory]
        [InlineData(202u, CityConstants.CityType.WTApp)]
        [InlineData(9001u, CityConstants.CityType.WTAppVirtual)]
        [InlineData(10005u, CityConstants.CityType.Preset)]
        [InlineData(35000u, CityConstants.CityType.HT)]
        [InlineData(0xFFFEu, CityConstants.CityType.Unknown)]
        public void CityNumberBlocksGiveTheCityType(uint cityNo, CityConstants.CityType type)
        {
            Assert.Equal(type, CityUtils.GetCityType(cityNo));
        }

        [Fact]
        public void CityNameSurvivesTheWatchEncodingAndIsCutAtACharacter()
        {
            // The field is always the requested 18 bytes, padded after the text.
            var binary = WatchTextConverter.GetBinary("SÃO PAULO", 18);
            Assert.Equal(18, binary.Length);
            Assert.Equal("SÃO PAULO", WatchTextConverter.GetText(binary, 0));
            // With a 2-byte limit, "Ã" does not fit after "S" because it takes more than one byte,
            // so it is dropped whole rather than split.
            Assert.Equal("S", WatchTextConverter.GetText(WatchTextConverter.GetBinary("SÃO", 2), 0));
        }
    }
}
