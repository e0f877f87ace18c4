namespace SWFTools
{
    /// <summary>
    /// One character of a button. A flags byte with every flag clear is the end of the list and
    /// is all that is read.
    /// </summary>
    public class ButtonRecord
    {
        public byte buttonReserved;
        public bool buttonHasBlendMode;
        public bool buttonHasFilterList;
        public bool buttonStateHitTest;
        public bool buttonStateDown;
        public bool buttonStateOver;
        public bool buttonStateUp;
        public ushort id;
        public ushort depth;
        public Matrix placeMatrix;
        public ColorTransform colorTransform;
        public byte blendMode;

        public ButtonRecord(SWFReader swf, ushort tagId)
        {
            // The flags byte follows the last record's matrix or colour transform on a byte
            // boundary.
            swf.AlignByte();

            buttonReserved = (byte)swf.ReadUB(2);
            buttonHasBlendMode = swf.ReadBit();
            buttonHasFilterList = swf.ReadBit();
            buttonStateHitTest = swf.ReadBit();
            buttonStateDown = swf.ReadBit();
            buttonStateOver = swf.ReadBit();
            buttonStateUp = swf.ReadBit();

            if (!buttonHasBlendMode && !buttonHasFilterList && !buttonStateHitTest &&
                !buttonStateDown && !buttonStateOver && !buttonStateUp)
            {
                // End flag, no other fields
                return;
            }

            Program.OutputLine("-> BUTTON RECORD <-");
            Program.OutputLine("HasBlendMode     : {0}", buttonHasBlendMode);
            Program.OutputLine("HasFilterList    : {0}", buttonHasFilterList);
            Program.OutputLine("StateHitTest     : {0}", buttonStateHitTest);
            Program.OutputLine("StateDown        : {0}", buttonStateDown);
            Program.OutputLine("StateOver        : {0}", buttonStateOver);
            Program.OutputLine("StateUp          : {0}", buttonStateUp);

            id = swf.ReadUI16();
            Program.OutputLine("Character Id     : {0}", id);
            depth = swf.ReadUI16();
            Program.OutputLine("Depth            : {0}", depth);

            placeMatrix = new Matrix(swf);

            // Only DefineButton2 carries a colour transform, with alpha, a filter list and a
            // blend mode.
            if (tagId == TagType.DefineButton2)
            {
                colorTransform = new ColorTransform(swf, tagId);

                if (buttonHasFilterList)
                {
                    SkipFilterList(swf);
                }

                if (buttonHasBlendMode)
                {
                    blendMode = swf.ReadUI8();
                    Program.OutputLine("BlendMode        : {0}", blendMode);
                }
            }
        }

        /// <summary>
        /// Reads past a FILTERLIST, logging the count and each filter's id. Nothing draws
        /// filters, so their values are not kept.
        /// </summary>
        private static void SkipFilterList(SWFReader swf)
        {
            byte filterCount = swf.ReadUI8();
            Program.OutputLine("FilterCount      : {0}", filterCount);

            for (int i = 0; i < filterCount; i++)
            {
                byte filterId = swf.ReadUI8();
                Program.OutputLine("FilterID         : {0}", filterId);

                switch (filterId)
                {
                    case 0: // DropShadow
                        swf.ReadUI8(23);
                        break;
                    case 1: // Blur
                        swf.ReadUI8(9);
                        break;
                    case 2: // Glow
                        swf.ReadUI8(15);
                        break;
                    case 3: // Bevel
                        swf.ReadUI8(27);
                        break;
                    case 6: // ColorMatrix
                        swf.ReadUI8(80);
                        break;
                    case 4: // GradientGlow
                    case 7: // GradientBevel
                        // RGBA colours, then one ratio byte each, then the fixed fields.
                        byte numColors = swf.ReadUI8();
                        swf.ReadUI8(numColors * 5 + 19);
                        break;
                    case 5: // Convolution
                        // Divisor and bias, then MatrixX by MatrixY FLOATs, then colour and flags.
                        byte matrixX = swf.ReadUI8();
                        byte matrixY = swf.ReadUI8();
                        swf.ReadUI8(8 + matrixX * matrixY * 4 + 5);
                        break;
                }
            }
        }
    }
}
