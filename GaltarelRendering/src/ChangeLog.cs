/*
 * Holds the change notes as fixed text written into an array that the caller passes in.
 */
using RenviLin.Nlog;

namespace GaltarelRendering
{
    class ChangeLog
    {
        /// <summary>
        /// Overwrites indexes 0 to 9, so the array needs at least ten slots or
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        private void Changes(string[] ChangeLogs)
        {
            ChangeLogs[0] = "Added basic rendering";
            ChangeLogs[1] = "Added Boxes to show where a layer is drawn";
            ChangeLogs[2] = "Added Nml Phaser";
            ChangeLogs[3] = "Tested with devkit";
            ChangeLogs[4] = "Added Text Rendering Prototype";
            ChangeLogs[5] = "Added Text Modification";
            ChangeLogs[6] = "Implimented Text Layer";
            ChangeLogs[7] = "Optimized Rendering Code";
            ChangeLogs[8] = "Added Export V1";
            ChangeLogs[9] = "Added Comments";
        }
    }
}
