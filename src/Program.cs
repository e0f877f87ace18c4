using System;
using System.Diagnostics;
using System.Windows;
using System.Xml;

namespace SWFTools
{
	class Program
	{
    [STAThread]
    static void Main(string[] args)
		{
      if (args.Length < 1)
      {
        Console.WriteLine("\nUsage: SWFTools file.swf");
        return;
      }

      TextWriterTraceListener textWriter =
        new TextWriterTraceListener(Console.Out);

      Trace.Listeners.Add(textWriter);

      Trace.IndentSize = 2;
      FlashFile flashFile = new FlashFile(args[0]);

      ushort nextFrame = 0;
      do
      {
        nextFrame = flashFile.GetNextFrame();
      } while (nextFrame != 0);

      flashFile.Close();
		}

    #region Debugging Functions

    public static void OutputIndent()
    {
      Trace.Indent();
    }

    public static void OutputUnindent()
    {
      Trace.Unindent();
    }

    public static void OutputLine()
    {
      Trace.WriteLine(string.Empty);
    }

    public static void OutputLine(string output)
    {
      Output(output);

      OutputLine();
    }

    public static void OutputLine(string format, params object[] args)
    {
      Output(format, args);

      OutputLine();
    }

    public static void Output(string output)
    {
      Trace.Write(output);
    }

    public static void Output(string format, params object[] args)
    {
      Trace.Write(string.Format(format, args));
    }

    public static void OutputInfo(XmlDocument xmlDocument)
    {
#if TRACE
      OutputNodeInfo(xmlDocument.ChildNodes);
#endif
    }

    private static void OutputNodeInfo(XmlNodeList nodes)
    {
      int maxAttributeNameLength = 0;
      string format = string.Empty;

      foreach (XmlNode node in nodes)
      {
        OutputLine(node.Name);

        OutputIndent();

        maxAttributeNameLength = 0;

        foreach (XmlAttribute attribute in node.Attributes)
        {
          if (attribute.Name.Length > maxAttributeNameLength)
          {
            maxAttributeNameLength = attribute.Name.Length;
          }
        }

        format = "{0,-" + maxAttributeNameLength.ToString() + "}: {1}";

        foreach (XmlAttribute attribute in node.Attributes)
        {
          OutputLine(format, attribute.Name, attribute.Value);
        }

        if (node.ChildNodes.Count > 0)
        {
          OutputNodeInfo(node.ChildNodes);
        }

        OutputUnindent();
      }
    }

    public static void AddAttribute(XmlNode node, string name, object value)
    {
      XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
      attribute.Value = value.ToString();
      node.Attributes.Append(attribute);
    }

    #endregion
	}
}
