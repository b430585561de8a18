/*
 * Holds one named channel of 30000 samples parsed from a text file in which each channel takes a
 * block of 30001 lines, whose first line is skipped.
 */
using System;
using System.IO;

namespace Zenrozo.EWS.Client.PageModule.Models
{
    public class ChannelModel
    {
        public string Name { get; set; }
        public double[] datas { get; set; }


        public void ReadDataFromTxt(string fn, int channelIndex)
        {
            datas = new double[30000];
            string context = "";
            using (StreamReader sr = new StreamReader(fn))
            {
                context = sr.ReadToEnd();
            }
            string[] words = context.Split('\n');
            for (var i = 0; i < datas.Length; i++)
            {
                // Channel 1 reads words[30002] through words[60001]. A line that is missing or
                // does not parse throws.
                datas[i]= double.Parse(words[channelIndex*30001+i+1]);
            }
        }

    }
}
