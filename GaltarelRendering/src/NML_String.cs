/*
 * Builds NML script text, one command line per call, in the NAME(args) form that NMLPhaser2 reads.
 */
using System;

namespace GaltarelRendering
{
    public class NML_String
    {
        /// <summary>
        /// Starts null; string concatenation treats null as empty, so the first append works.
        /// </summary>
        public string String;

        public void DRAWBOX(int number)
        {
            String += string.Format("DRAWBOX({0})\n", number);
        }
        public void DRAWIMG(string input, int number)
        {
            String += string.Format("DRAWIMG({0},{1})\n", input, number);
        }
        public void DRAWTXT(string input, int number)
        {
            String += string.Format("DRAWTXT({0},{1})\n", input, number);
        }
    }
}
