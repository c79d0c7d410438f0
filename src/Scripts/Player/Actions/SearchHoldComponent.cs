// Keeps the channel's splat on screen while the attack is held.
public class SearchHoldComponent : SearchComponent{
    public SearchHoldComponent(SearchChannelComponent channel){
        Channel = channel;
    }
}
