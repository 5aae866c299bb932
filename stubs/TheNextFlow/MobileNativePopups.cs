// Stand-in for the native popup plugin: the yes/no dialog is printed on standard output and its
// answer is the next line of standard input.
using System;

namespace TheNextFlow.UnityPlugins
{
    public class MobileNativePopups
    {
        public static void OpenAlertDialog(string title, string message, string accept, string cancel, Action onAccept, Action onCancel)
        {
            Console.WriteLine("dialog: " + title);
            Console.WriteLine(message);
            Console.WriteLine("answer " + accept + " or " + cancel + ":");
            string answer = Console.In.ReadLine();
            if (answer != null && answer.Trim().Equals(accept, StringComparison.OrdinalIgnoreCase))
                onAccept();
            else
                onCancel();
        }
    }
}
