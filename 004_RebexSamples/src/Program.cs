/*
 * Parses the command line into Arguments, gives a Rebex FileEncryption the password and overwrite
 * flag, then encrypts or decrypts the source file into the destination file. Argument errors,
 * raised as SampleException, print the usage help followed by the reason. I/O and
 * invalid-operation failures print only their message, and any other exception is printed in full.
 */
using System;
using System.IO;
using Rebex.Security;

namespace Rebex.Samples
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Parse the command line arguments
                Arguments arguments = new Arguments(args);

                // Create the file encryption instance and set its properties
                FileEncryption fileEncryption = new FileEncryption();
                fileEncryption.SetPassword(arguments.Password);
                // Overwrite stays false unless the optional fifth argument "overwrite" was given.
                fileEncryption.OverwriteExistingFile = arguments.Overwrite;

                // Execute the correct operation on the file
                if (arguments.Operation == Operation.Encrypt)
                {
                    fileEncryption.Encrypt(arguments.SourceFile, arguments.DestinationFile);
                    Console.WriteLine("File successfully encrypted.");
                }
                else
                {
                    // Any operation other than Encrypt lands here, which means Decrypt, because
                    // Arguments accepts only the two defined members.
                    fileEncryption.Decrypt(arguments.SourceFile, arguments.DestinationFile);
                    Console.WriteLine("File successfully decrypted.");
                }
            }
            catch (SampleException exception)
            {
                // The help comes first, then a blank line and the specific reason, so the correct
                // syntax appears right beside the error.
                ShowHelp();
                Console.WriteLine();
                Console.WriteLine("Error: {0}", exception.Message);
            }
            catch (IOException exception)
            {
                // File system failures show only their message, without the usage help, because
                // the arguments were already parsed.
                Console.WriteLine(exception.Message);
            }
            catch (InvalidOperationException exception)
            {
                Console.WriteLine(exception.Message);
            }
            catch (Exception exception)
            {
                // Display a general error
                Console.WriteLine("Error: {0}", exception);
            }
        }

        // Displays the help for the application
        private static void ShowHelp()
        {
            // The names are derived from the enum so the help matches the Operation members; for
            // example, Encrypt becomes "encrypt".
            string encryptOperation = Operation.Encrypt.ToString().ToLower();
            string decryptOperation = Operation.Decrypt.ToString().ToLower();
            // The application domain's friendly name is used as the program name in the syntax and
            // example lines.
            string exeName = AppDomain.CurrentDomain.FriendlyName;

            Console.WriteLine("=====================================================================");
            Console.WriteLine(" Rebex {0} - Encrypts or decrypts files", exeName);
            Console.WriteLine("=====================================================================");
            Console.WriteLine();
            Console.WriteLine("The program is a sample for Rebex Security for .NET component.");
            Console.WriteLine("For more info, see http://www.rebex.net/security/");
            Console.WriteLine();
            // The brackets mark overwrite as optional, matching the four or five arguments that
            // Arguments accepts.
            Console.WriteLine("Syntax: {0} {1}|{2} <source file> <destination file> password [overwrite]",
                exeName, encryptOperation, decryptOperation);
            Console.WriteLine("Example: {0} {1} C:\\file.txt C:\\file.enc secret-password overwrite",
                exeName, encryptOperation);
            Console.WriteLine("Example: {0} {1} C:\\file.enc C:\\file.txt secret-password",
                exeName, decryptOperation);
        }
    }
}
