/*
 * Persists the chosen chart type in the shared key-value storage and caches it after the first
 * read.
 */
using BrisaVo.App.Settings;

namespace ZENREVEX.Application.AppCore.Configs
{
    public class MexChartConfig
    {
        public ChartTypes ChartType
        {
            get
            {
                if (_chartType.HasValue) 
                    return _chartType.Value;

                // The int overload stores 0 when the key is missing; storage comes from Di lazily,
                // so Di must be set up first.
                var value = GetStorage().Get(CHART_TYPE_ATTR, 0);
                _chartType = (ChartTypes)value;

                return _chartType.Value;
            }
            set
            {
                _chartType = value;
                if (_chartType.HasValue)
                    GetStorage().Set(CHART_TYPE_ATTR, (int)_chartType.Value);
            }
        }

        #region private

        private IKeyValueStorage _keyValueStorage;
        private ChartTypes? _chartType;

        private IKeyValueStorage GetStorage()
        {
            return _keyValueStorage ?? (_keyValueStorage = Di.Get<IKeyValueStorage>());
        }

        private const string CHART_TYPE_ATTR = "CHART_TYPE";

        #endregion

    }

}
