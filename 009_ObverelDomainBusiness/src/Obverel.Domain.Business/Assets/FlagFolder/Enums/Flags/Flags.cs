/*
 * Named switches checked through IFeatureFlags.IsFlagSet and GetFlagValue. The members take the
 * default values zero to eight, in order.
 */
using System;

namespace Obverel.Domain.Business
{
    public enum Flags
    {
        FEATURE_INDEV,
        DISABLE_ASPAUTHENTICATIONKEY_CHECK,
        FORWARDED_HOSTADDRESS_HEADER,
        USE_SANDBOX_LICENSING_SERVER,
        DETACHED_FILES_PATH,
        INSTALLER_DISABLE_DEPENDENCY_CHECKS,
        SKIP_SQLSERVER_VERSION_CHECK,
        WEB_ROOT_PATH_OVERRIDE,
        UsePassiveJwtMode
    }
}
