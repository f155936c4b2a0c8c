/*
 * Base class for services that holds the logger and the localizer, which IrradianceService uses
 * for its result and error messages.
 */
using DomainArchive.Localizes;
using Gallavio.Common.Logger;

namespace DomainArchive.Services.Base
{
    public abstract class BaseService
    {
        protected ILogger _logger;
        protected ILocalize _localize;

        public BaseService(ILogger logger, ILocalize localize)
        {
            this._localize = localize;
            this._logger = logger;
        }

    }
}
