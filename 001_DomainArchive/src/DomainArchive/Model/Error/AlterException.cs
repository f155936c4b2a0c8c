/*
 * Message-only exception that IrradianceService throws for calibration, range and unit errors.
 */
using System;

namespace DomainArchive.Model.Error
{
    public class AlterException : Exception
    {
        public AlterException(string message) : base(message)
        {
        }
    }
}
