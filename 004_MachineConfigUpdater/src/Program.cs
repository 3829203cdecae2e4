using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace MachineConfigUpdater
{
    class Program
    {
        #region Constant Values

        private const string CONFIG_DIRECTORY_NAME = "CONFIG";        
        private const string MACHINE_CONFIG_FILE_NAME = "machine.config";

        #endregion

        /// <summary>
        /// This method returns the system-level directory used by the CLR.  
        /// </summary>
        /// <returns>An int that indicates the HRESULT.</returns>
        [DllImport("mscoree.dll")]
        private static extern int GetCORSystemDirectory(
            [MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder pbuffer,
            int cchBuffer,
            ref int dwlength);


        /// <summary>
        /// Main method that starts the execution and processes command line
        /// arguments.
        /// </summary>
        /// <param name="args"></param>
        /// <returns>
        /// 0 - The config file was successfully updated.
        /// -1 - An error occurred.
        /// </returns>
        static int Main(string[] args)
        {
            StreamWriter output = null;
            
            try
            {
                bool remove = false;
                string sourceFileName = null;
                string configFileName = null;

                //process command line arguments
                for (int i = 0; i < args.Length; i++)
                {

                    //process the log file argument
                    string arg = args[i].ToUpper();
                    if (arg.StartsWith("/LOG:") || arg.StartsWith("-LOG:"))
                    {
                        //trim the quotes from the string
                        arg = args[i].Trim(new char[] { '"' });

                        //just get what's after the colon
                        arg = arg.Substring(arg.IndexOf(":") + 1);

                        //make sure the output file is closed and destroyed
                        //if it was opened in a previous iteration of this
                        //loop
                        if (output != null)
                        {
                            output.Close();
                            output.Dispose();
                        }

                        //create a new file, overwriting anything that
                        //existed before
                        output = File.CreateText(arg);
                    }

                    //process the remove configuration data argument                     
                    if (arg.StartsWith("/REMOVE") || arg.StartsWith("-REMOVE"))
                    {
                        remove = true;
                    }

                    //process the source xml file argument
                    if (arg.StartsWith("/SOURCE:") || arg.StartsWith("-SOURCE:"))
                    {
                        //trim the quotes from the string
                        arg = args[i].Trim(new char[] { '"' });

                        //just get what's after the colon
                        sourceFileName = arg.Substring(arg.IndexOf(":") + 1);
                    }

                    //process the config file argument
                    if (arg.StartsWith("/CONFIGFILE:") || arg.StartsWith("-CONFIGFILE:"))
                    {
                        //trim the quotes from the string
                        arg = args[i].Trim(new char[] { '"' });

                        //just get what's after the colon
                        configFileName = arg.Substring(arg.IndexOf(":") + 1);
                    }

                    //process a request for command-line help
                    if (arg.StartsWith("/?") || arg.StartsWith("-?"))
                    {
                       //write help
                        Console.WriteLine("");
                        Console.WriteLine("MachineConfigUpdater [/REMOVE] [/LOG:logFileName] [/SOURCE:sourceFileName] [/CONFIGFILE:configFileName]");
                        Console.WriteLine("");
                        Console.WriteLine("/REMOVE Only removes the config file entries that match the public key.  Use this for uninstall of the product.");
                        Console.WriteLine("/LOG:fileName Sets what filename to be used for the log file.");
                        Console.WriteLine("/SOURCE:fileName Specifies which source xml file to use for the config entries that are to be added.  The default is to use the xml file that is compiled into this .exe.");
                        Console.WriteLine("/CONFIGFILE:fileName Specifies which config file to update or remove the entries for.  The default is to use the machine.config file for the current running version of the CLR.");

                        //set the exit code to success since help was just indicated
                        System.Environment.ExitCode = 0;

                        //exit immediately
                        return 0;

                    }
                }  //end of looping over command line parameters

                //use the default machine.config file if not already specified
                if (configFileName == null)
                {
                    configFileName = GetDefaultMachineConfigFileName();
                }

                //create a config file updater
                ConfigFileUpdater configFileUpdater;
                if (sourceFileName != null)
                {
                    //use the source file we specify
                    configFileUpdater = new ConfigFileUpdater(configFileName, sourceFileName);
                }
                else
                {
                    //use the compiled xml that is embedded in this assembly
                    configFileUpdater = new ConfigFileUpdater(configFileName);
                }

                //remove the entries
                configFileUpdater.RemoveExistingEntries(remove);

                //check the remove indicator
                if (!remove)
                {
                    //don't remove, add the entries
                    configFileUpdater.UpdateConfigFile();
                }

                //set the exit code to success
                System.Environment.ExitCode = 0;

                //write the exit code to the log file
                if (output != null)
                {
                    output.WriteLine(System.Environment.ExitCode.ToString());
                }

                //return success                
                return 0;

            }
            catch (Exception e)
            {

                //set the exit code to failure
                System.Environment.ExitCode = -1;

                //write the exit code to the log file
                if (output != null)
                {
                    output.WriteLine(System.Environment.ExitCode.ToString());

                    //write the exception to the log file
                    output.WriteLine(e.ToString());
                }

                //write the output to the console
                Console.WriteLine(e.ToString());

                //return failure
                return -1;
            }
            finally
            {
                //cleanup the logging
                if (output != null)
                {
                    output.Close();
                    output.Dispose();
                }
            }
        }

        /// <summary>
        /// This methods returns the default filename and path for the
        /// current version of the machine.config file.  This will be in the
        /// CLR installation directory.
        /// </summary>
        /// <returns></returns>
        private static string GetDefaultMachineConfigFileName()
        {
            //get the CLR installation directory
            StringBuilder configFileName = new StringBuilder();
            configFileName.Append(GetClrInstallationDirectory());

            //add the CONFIG folder
            configFileName.Append(CONFIG_DIRECTORY_NAME);
            configFileName.Append(Path.DirectorySeparatorChar.ToString());

            //add the file name
            configFileName.Append(MACHINE_CONFIG_FILE_NAME);

            //return the result
            return configFileName.ToString();            
        }

        /// <summary>
        /// This method returns the location of the CLR installation directory.
        /// </summary>
        /// <returns></returns>
        private static string GetClrInstallationDirectory()
        {
            //set the maximum size of the string
            int bufferSize = 260;
            
            //create the size parameter that will be populated by the API
            int size = bufferSize;

            //allocate the string buffer
            StringBuilder corInstallationDirectory = new StringBuilder(bufferSize);

            //get the CLR installation directory
            GetCORSystemDirectory(corInstallationDirectory, bufferSize, ref size);

            //return the result
            return corInstallationDirectory.ToString();
        }
    }
}
