using System.Text;
using Xunit;

namespace SWFTools.Tests
{
    public class TagTests
    {
        [Fact]
        public void PlaceObject2MakesNamesThatWpfAccepts()
        {
            Assert.Equal("_a_b", ReadName(" a b"));
            Assert.Equal("_3_dot", ReadName("3 dot"));
        }

        private static string ReadName(string name)
        {
            // HasName and HasCharacter, depth 1, character 2, then the name.
            Bits bits = new Bits().UI8(0x22).UI16(1).UI16(2);
            foreach (byte b in Encoding.UTF8.GetBytes(name + "\0"))
            {
                bits.UI8(b);
            }

            PlaceObject2 placeObject = new PlaceObject2(bits.Reader(), 6, TagType.PlaceObject2);

            Assert.Equal(2, placeObject.characterId);
            return placeObject.name;
        }

        [Fact]
        public void TagStatsCountEveryTenBitId()
        {
            // ProcessNextTag counts a tag before it parses it, so an id of 1023 must have a slot.
            TagStats.Reset();
            TagStats.Count[1023]++;

            Assert.Equal(1, TagStats.Count[1023]);
        }
    }
}
