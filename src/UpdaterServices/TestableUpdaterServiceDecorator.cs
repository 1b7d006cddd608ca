/*
 * Pass-through IUpdateService wrapper that calls TestProductFailuresCreator before each Update.
 * Every other method is forwarded unchanged.
 */
using Enterprise.Common.Ksn;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
    public class TestableUpdaterServiceDecorator : IUpdateService
    {
        private readonly IUpdateService _decoratedUpdateService;

        public TestableUpdaterServiceDecorator(IUpdateService decoratedUpdateService)
        {
            _decoratedUpdateService = decoratedUpdateService;
        }

        public void SendStatistics(bool isUpdateSuccessed)
        {
            _decoratedUpdateService.SendStatistics(isUpdateSuccessed);
        }

        public int GetProgressPercentage()
        {
            return _decoratedUpdateService.GetProgressPercentage();
        }

        public void UnpackUpdate()
        {
            _decoratedUpdateService.UnpackUpdate();
        }

        public UpdateResult Update(UpdateServiceArguments updateParameters)
        {
            // Runs before delegation, so if it throws, the wrapped service is never asked to
            // update.
            TestProductFailuresCreator.CreateFailureOnRequestIfTestModeIsOn();
            return _decoratedUpdateService.Update(updateParameters);
        }

        public void CancelUpdate()
        {
            _decoratedUpdateService.CancelUpdate();
        }
    }
}
