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
        public void PlaceObject2ReadsPastEveryClipActionRecord()
        {
            // HasActions and HasCharacter, depth 1, character 2; reserved, all event flags, two
            // records of event flags, size and actions, then the end flags.
            SWFReader swf = new Bits().UI8(0x82).UI16(1).UI16(2)
                .UI16(0).UI32(0x41)
                .UI32(0x01).UI32(3).UI8(0x07, 0x06, 0x00)
                .UI32(0x40).UI32(1).UI8(0x00)
                .UI32(0)
                .UI8(99)
                .Reader();

            PlaceObject2 placeObject = new PlaceObject2(swf, 6, TagType.PlaceObject2);

            Assert.Equal(0x41ul, placeObject.allFlags);
            Assert.Equal(0ul, placeObject.end);
            Assert.Equal(99, swf.ReadUI8());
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
