using System;

namespace com.milato.cs4outlook.custom.main
{
    /// <summary>
    /// Event arguments wrapper for verification.
    /// </summary>
    public class VerificationEventArgs : EventArgs
    {

        /// <summary>
        /// Constructor for setting verification code.
        /// </summary>
        /// <param name="verificationCode">Verification code</param>
        internal VerificationEventArgs(string verificationCode)
        {
            // Only the verification code is set here, so Counter stays 0 and Error stays null for
            // this instance.
            this.VerificationCode = verificationCode;
        }


        /// <summary>
        /// Constructor for setting the retry count.
        /// </summary>
        /// <param name="counter">Retry counter</param>
        internal VerificationEventArgs(int counter)
        {
            // Only the count is set, so VerificationCode and Error stay null.
            this.Counter = counter;
        }


        /// <summary>
        /// Constructor for passing verification errors.
        /// </summary>
        /// <param name="e">Exception</param>
        public VerificationEventArgs(Exception e)
        {
            // This constructor is public while the other two are internal, yet Error can only be
            // read inside the assembly.
            this.Error = e;
        }


        /// <summary>
        /// The verification code.
        /// </summary>
        internal string VerificationCode { get; private set; }


        /// <summary>
        /// The verification retry count.
        /// </summary>
        internal int Counter { get; private set; }


        /// <summary>
        /// Verification error.
        /// </summary>
        internal Exception Error { get; private set; }

    }
}
