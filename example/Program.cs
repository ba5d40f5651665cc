/*
 * Checks whether the WAV named by the first argument is mono, then converts it to an MP3 beside it
 * while printing the converter's start, progress and end events. Afterwards it prints the
 * converter's Wave Input and Mp3 Output properties and the result of a system beep. The converter
 * is built inside a Container, so leaving the using block disposes both.
 */
using System;
using System.ComponentModel;
using PeltaRel;
using PeltaRel.Sys;

// Converts the WAV file given as the argument to an MP3 beside it.
using (Container container = new Container())
{
    NorvivexMP3Converter converter = new NorvivexMP3Converter(container);
    string error;
    Console.WriteLine("Mono: " + converter.CheckFormatIsMono(args[0], out error) + " " + error);

    // The handlers must be attached before ConvertToMp3, which raises these events while it runs.
    converter.MP3CovertionStart += (sender, e) => Console.WriteLine("Start: " + ((MP3StartEventType)e).outputmp3);
    converter.MP3CovertionProgress += (sender, e) => Console.WriteLine("Progress: " + ((MP3ProgressEventType)e).progress + "%");
    converter.MP3ConvertionEnd += (sender, e) => Console.WriteLine("End: " + ((MP3EndEventType)e).bsucess);
    string mp3 = converter.ConvertToMp3(args[0], out error);
    // An empty result is taken as failure, with error holding the reason.
    Console.WriteLine(mp3 != "" ? "MP3: " + mp3 : "Error: " + error);

    // Read after the conversion, so the values describe the file just converted.
    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(converter))
        if (property.Category == "Wave Input" || property.Category == "Mp3 Output")
            Console.WriteLine(property.Category + ": " + property.Name + " = " + property.GetValue(converter));

    Console.WriteLine("MessageBeep: " + Win32.MessageBeep(BeepType.OK));
}
